/*
 * Models clip planes and clip plane sets in a form LitJson can serialize. A ClipPlane is built
 * either from a repository clip, converted from Y-up to Z-up axes and scaled into project units,
 * or from a Navisworks normal and a point on the plane. ClipPlaneSet wraps the planes with an
 * optional oriented box and emits JSON. OrientedBox3D stores min/max corners and Euler angles in
 * degrees.
 */
using Autodesk.Navisworks.Api;
using _alsaTorPlugin.Utils;
using LitJson;
using System;
using System.Collections.Generic;
using System.Linq;

namespace _alsaTorPlugin.Structures.ClippingInfo
{
    [Serializable]
    class ClipPlane
    {
        public string Type { get; set; }
        public int Version { get; set; }
        public double[] Normal { get; set; }
        public double Distance { get; set; }
        public bool Enabled { get; set; }

        public ClipPlane()
        {
            Type = "ClipPlane";
            Version = 1;
            Enabled = true;
        }

        public ClipPlane(repoInterface.Clip clip, repoInterface.Units units, Units projectUnits) : this()
        {
            // Repository (x, y, z) becomes (x, -z, y), so a repository normal (0,1,0) becomes
            // (0,0,1); GetClippingPlanesFromPlanes applies the inverse.
            Normal = new double[] { clip.normal[0], -clip.normal[2], clip.normal[1] };
            // The sign flips here and flips back in GetClippingPlanesFromPlanes, whose scale
            // factor is the reciprocal, so a round trip returns the original distance.
            Distance = -clip.distance * UnitsHelper.GetRepoToNavisScalingFactor(projectUnits, units);
        }

        public ClipPlane(Vector3D normal, Point3D pointOnPlane) : this()
        {
            var xVal = normal.X;
            var yVal = normal.Y;
            var zVal = normal.Z;

            // The plane offset n·p is taken before normalising. Normal (0,0,2) and point (0,0,5)
            // give d = 10, then Normal (0,0,1) and Distance 5.
            double d = xVal * pointOnPlane.X + yVal * pointOnPlane.Y + zVal * pointOnPlane.Z;
            Normal = new double[] { xVal / normal.Length, yVal / normal.Length, zVal / normal.Length };
            Distance = d / normal.Length;
        }
    }

    [Serializable]
    class ClipPlaneSet
    {
        public ClipPlaneSet() { }

        public ClipPlaneSet(IEnumerable<ClipPlane> planes)
        {
            Type = "ClipPlaneSet";
            Version = 1;
            Linked = false;
            Enabled = true;
            Planes = planes.ToArray();
        }

        public string Type { get; set; }
        public int Version { get; set; }
        public OrientedBox3D OrientedBox { get; set; }
        public ClipPlane[] Planes { get; set; }
        public bool Linked { get; set; }
        public bool Enabled { get; set; }

        public bool AreClippingPlanesPresent => Planes != null && Planes.Length != 0;

        public bool IsOrientedBoxPresent => OrientedBox != null;

        public string ToJson()
        {
            // Removes the exact text ,"OrientedBox":null so that a set without a box carries no
            // OrientedBox field.
            return JsonMapper.ToJson(this).Replace(",\"OrientedBox\":null", string.Empty);
        }
    }

    [Serializable]
    class OrientedBox3D
    {
        public List<List<double>> Box { get; set; }
        public List<double> Rotation { get; set; }

        public Point3D Min => new Point3D(Box[0][0], Box[0][1], Box[0][2]);

        public Point3D Max => new Point3D(Box[1][0], Box[1][1], Box[1][2]);

        public Point3D BoxCenter()
        {
            return new Point3D(
                (Max.X + Min.X) / 2,
                (Max.Y + Min.Y) / 2,
                (Max.Z + Min.Z) / 2
            );
        }

        public Transform GetRotationTransform()
        {
            // Angles are stored in degrees and converted to radians first; the using blocks
            // dispose the Navisworks objects once their values are copied into a Transform.
            using (var rot = Rotation3D.CreateFromEulerAngles(Rotation[0].DegreesToRadians(), Rotation[1].DegreesToRadians(), Rotation[2].DegreesToRadians()))
            {
                using (var transform = new Transform3D(rot))
                {
                    return transform.ToTransform();
                }
            }
        }
    }
}
