/*
 * A 4x4 double matrix stored row-major in a flat 16-element array and used with row vectors.
 * Translation sits in row 3, and points are multiplied as p·M.
 */
using Autodesk.Navisworks.Api;

namespace _alsaTorPlugin.Structures
{
    /// <summary>
    /// Represents a 4x4 matrix.
    /// </summary>
    class Transform
    {
        private const int oneDimensionalSize = 4;

        private readonly double[] array;

        /// <summary>
        /// A new instance is all zeros, not identity; use CreateIdentity for a neutral transform.
        /// </summary>
        public Transform()
        {
            array = new double[16];
        }

        public double this[int row, int column]
        {
            get
            {
                // Row-major indexing, so [3,1] maps to element 3*4+1 = 13.
                return array[row * oneDimensionalSize + column];
            }
            set
            {
                array[row * oneDimensionalSize + column] = value;
            }
        }

        public Vector3D Translation
        {
            get
            {
                return new Vector3D(this[3, 0], this[3, 1], this[3, 2]);
            }
            set
            {
                this[3, 0] = value.X;
                this[3, 1] = value.Y;
                this[3, 2] = value.Z;
            }
        }

        public static Transform CreateIdentity()
        {
            var t = new Transform();
            for (int i = 0; i < oneDimensionalSize; i++)
            {
                t[i, i] = 1;
            }

            return t;
        }

        public Point3D ApplyTransform(Point3D point)
        {
            var transformed = new double[3];
            // The trailing 1 makes row 3 add the translation. With identity plus translation
            // (5,0,0), point (1,2,3) becomes (6,2,3).
            var vector = new double[] { point.X, point.Y, point.Z, 1 };
            // Only three outputs are computed, so the fourth column never takes part and no
            // perspective divide happens.
            for (int i = 0; i < 3; i++)
            {
                double value = 0;
                for (int j = 0; j < oneDimensionalSize; j++)
                {
                    value += this[j, i] * vector[j];
                }

                transformed[i] = value;
            }

            return new Point3D(transformed[0], transformed[1], transformed[2]);
        }
    }
}
