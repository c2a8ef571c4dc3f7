// Plain stand-in of the Navisworks API: geometry values and units. Holds state, renders nothing.
using System;

namespace Autodesk.Navisworks.Api
{
    public enum Units { Meters = 0, Centimeters = 1, Millimeters = 2, Feet = 3, Inches = 4, Yards = 5, Kilometers = 6, Miles = 7, Micrometers = 8, Mils = 9, Microinches = 10 }

    public static class UnitConversion
    {
        static readonly double[] metres = { 1, 0.01, 0.001, 0.3048, 0.0254, 0.9144, 1000, 1609.344, 1e-6, 2.54e-5, 2.54e-8 };

        /// <summary>Factor turning a length in <paramref name="from"/> into <paramref name="to"/>: (Millimeters, Meters) gives 0.001.</summary>
        public static double ScaleFactor(Units from, Units to) => metres[(int)from] / metres[(int)to];
    }

    public class Point3D
    {
        public Point3D(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public Point3D Add(Vector3D v) => new Point3D(X + v.X, Y + v.Y, Z + v.Z);
        public Vector3D ToVector3D() => new Vector3D(X, Y, Z);
        internal double[] ToArray() => new[] { X, Y, Z };
    }

    public class Vector3D
    {
        public Vector3D(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
        public Vector3D Negate() => new Vector3D(-X, -Y, -Z);
        public Point3D ToPoint3D() => new Point3D(X, Y, Z);
        internal double Dot(Vector3D v) => X * v.X + Y * v.Y + Z * v.Z;
        internal Vector3D Cross(Vector3D v) => new Vector3D(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);
        internal Vector3D Scale(double f) => new Vector3D(X * f, Y * f, Z * f);
        internal double[] ToArray() => new[] { X, Y, Z };
    }

    /// <summary>A vector of length one; a zero vector throws.</summary>
    public class UnitVector3D
    {
        public UnitVector3D(double x, double y, double z) : this(new Vector3D(x, y, z)) { }
        public UnitVector3D(Vector3D v)
        {
            var l = v.Length;
            if (l == 0) throw new ArgumentException("Zero-length vector");
            X = v.X / l; Y = v.Y / l; Z = v.Z / l;
        }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public Vector3D Cross(UnitVector3D v) => ToVector3D().Cross(v.ToVector3D());
        public Vector3D ToVector3D() => new Vector3D(X, Y, Z);
    }

    public class Matrix3
    {
        readonly double[,] m;
        internal Matrix3(double[,] m) { this.m = m; }
        public double Get(int row, int column) => m[row, column];
    }

    /// <summary>
    /// Rotation from Euler angles in radians: about X by the first, then Y, then Z (R = Rz*Ry*Rx on column vectors).
    /// </summary>
    public class Rotation3D : IDisposable
    {
        internal readonly double[,] R;
        Rotation3D(double[,] r) { R = r; }

        public static Rotation3D CreateFromEulerAngles(double x, double y, double z)
        {
            double cx = Math.Cos(x), sx = Math.Sin(x), cy = Math.Cos(y), sy = Math.Sin(y), cz = Math.Cos(z), sz = Math.Sin(z);
            return new Rotation3D(new[,]
            {
                { cz * cy, cz * sy * sx - sz * cx, cz * sy * cx + sz * sx },
                { sz * cy, sz * sy * sx + cz * cx, sz * sy * cx - cz * sx },
                { -sy, cy * sx, cy * cx }
            });
        }

        public void Dispose() { }
    }

    /// <summary>
    /// Linear is kept for row vectors (p' = p * Linear), the way the plug-in's Transform applies it,
    /// so Linear.Get(i, j) is the rotation's (j, i) entry. Translation is zero.
    /// </summary>
    public class Transform3D : IDisposable
    {
        public Transform3D(Rotation3D rotation)
        {
            var t = new double[3, 3];
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    t[i, j] = rotation.R[j, i];
            Linear = new Matrix3(t);
        }
        public Matrix3 Linear { get; }
        public Vector3D Translation { get; } = new Vector3D(0, 0, 0);
        public void Dispose() { }
    }

    public class BoundingBox3D
    {
        public BoundingBox3D(Point3D min, Point3D max) { Min = min; Max = max; }
        public Point3D Min { get; }
        public Point3D Max { get; }
    }
}
