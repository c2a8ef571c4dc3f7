/*
 * Holds a camera as three plain double arrays and builds Navisworks point and vector types from
 * them on each read. Each array needs at least three elements, otherwise the getters throw.
 */
using Autodesk.Navisworks.Api;

namespace _alsaTorPlugin.Structures
{
    class AutodeskCommonCamera
    {
        public double[] Position { get; set; }
        public double[] UpDirection { get; set; }
        public double[] ViewDirection { get; set; }

        public Point3D GetPosition
        {
            get
            {
                return new Point3D(Position[0], Position[1], Position[2]);
            }
        }

        public UnitVector3D GetUpVector
        {
            get
            {
                return new UnitVector3D(UpDirection[0], UpDirection[1], UpDirection[2]);
            }
        }

        public UnitVector3D GetDirectionVector
        {
            get
            {
                return new UnitVector3D(ViewDirection[0], ViewDirection[1], ViewDirection[2]);
            }
        }

        public UnitVector3D GetRightVector
        {
            get
            {
                // The right vector is the view direction crossed with up. For example, direction
                // (0,1,0) and up (0,0,1) give (1,0,0).
                return new UnitVector3D(GetDirectionVector.Cross(GetUpVector));
            }
        }
    }
}
