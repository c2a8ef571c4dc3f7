/*
 * Collects geometry that Navisworks passes in vertex by vertex through COM primitive callbacks and
 * turns it into indexed buffers. SetMatrix must be called before Line or Triangle, because
 * Transform uses the matrix and the inverse transpose that it stores. Each transformed vertex is
 * keyed by its quantized position inside the constructor's bounding box, plus its normal for
 * triangles. A repeated key reuses the earlier index, so the internal lists end up as flat xyz
 * arrays with index lists into them. Points and snap points are ignored.
 */
using System;
using System.Collections.Generic;

using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Interop.ComApi;

using MathNet.Numerics.LinearAlgebra;


namespace _alsaTorPlugin.Helper
{
    class GeometryHelper : InwSimplePrimitivesCB
    {
        /// <summary>
        /// Maps from key to index; each map's count equals the number of xyz triples in its vertex
        /// list.
        /// </summary>
        private Dictionary<Tuple<ulong, ulong>, UInt32> triangleVertexIndices;
        private Dictionary<ulong, UInt32> lineVertexIndices;
        
        private PointHasher hasher;

        private readonly double[] internalArray;
        private Matrix<double> m;
        private Matrix<double> invTrans;

        internal List<UInt32> triangleIndices;
        internal List<double> triangleVertices;
        internal List<float> triangleNormals;

        internal List<UInt32> lineIndices;
        internal List<double> lineVertices;

        public GeometryHelper(BoundingBox3D bbox)
        {
            triangleVertexIndices = new Dictionary<Tuple<ulong, ulong>, UInt32>();
            lineVertexIndices = new Dictionary<ulong, UInt32>();
            hasher = new PointHasher(bbox);
            triangleIndices = new List<UInt32>();
            lineIndices = new List<UInt32>();
            triangleVertices = new List<double>();
            lineVertices = new List<double>();
            triangleNormals = new List<float>();
            internalArray = new double[16];
        }

        /// <summary>
        /// Returns (normal, point) in that order, reading elements 1 to 3 of each COM array. The
        /// point takes w = 1, so translation applies. The normal takes w = 0 and goes through the
        /// inverse transpose, which keeps it perpendicular to the surface under non-uniform
        /// scaling; it is not renormalized.
        /// </summary>
        private Tuple<Vector<double>, Vector<double>> Transform(InwSimpleVertex vertex)
        {
            var coord = (Array)vertex.coord;
            var point = Vector<double>.Build.Dense(4);
            point[0] = (float)coord.GetValue(1);
            point[1] = (float)coord.GetValue(2);
            point[2] = (float)coord.GetValue(3);
            point[3] = 1.0F;

            point = m.Multiply(point);

            var normal = (Array)vertex.normal;
            var n = Vector<double>.Build.Dense(4);
            n[0] = (float)normal.GetValue(1);
            n[1] = (float)normal.GetValue(2);
            n[2] = (float)normal.GetValue(3);
            n[3] = 0.0F;

            n = invTrans.Multiply(n);

            return new Tuple<Vector<double>, Vector<double>>(n, point);
        }

        public void Line(InwSimpleVertex v1, InwSimpleVertex v2)
        {
            var verts = new List<InwSimpleVertex>();
            verts.Add(v1);
            verts.Add(v2);
            foreach (var v in verts)
            {
                var vert = Transform(v).Item2;
                var hash = hasher.GetHashCode(vert);
                if (!lineVertexIndices.ContainsKey(hash))
                {
                    // A new index is the count before insertion, so indices run 0, 1, 2 in
                    // first-seen order, and index i's coordinates sit at lineVertices[3i] to
                    // [3i+2].
                    lineVertexIndices[hash] = (uint)lineVertexIndices.Keys.Count;
                    lineVertices.Add(vert[0]);
                    lineVertices.Add(vert[1]);
                    lineVertices.Add(vert[2]);
                }
                lineIndices.Add(lineVertexIndices[hash]);
            }
        }

        public void Point(InwSimpleVertex v1)
        {
            
        }
        public void SnapPoint(InwSimpleVertex v1)
        {
            
        }

        public void SetMatrix(InwLTransform3f3 trans)
        {
            ((Array)trans.Matrix).CopyTo(internalArray, 0);
            // The 16 values fill the 4x4 matrix column by column. The inverse transpose is
            // computed once per matrix rather than once per vertex.
            m = Matrix<double>.Build.DenseOfColumnMajor(4, 4, internalArray);
            invTrans = m.Inverse().Transpose();
        }

        public void Triangle(InwSimpleVertex v1, InwSimpleVertex v2, InwSimpleVertex v3)
        {
            var verts = new List<InwSimpleVertex>();
            verts.Add(v1);
            verts.Add(v2);
            verts.Add(v3);


            foreach (var v in verts)
            {
                var vert = Transform(v);
                var normal = vert.Item1;
                var point = vert.Item2;


                // The normal is part of the key, so one position shared by faces with different
                // normals, as at a hard edge, becomes separate vertices.
                var hash = hasher.GetHashCode(point, normal);
                if (!triangleVertexIndices.ContainsKey(hash))
                {
                    triangleVertexIndices[hash] = (uint) triangleVertexIndices.Keys.Count;
                    triangleVertices.Add(point[0]);
                    triangleVertices.Add(point[1]);
                    triangleVertices.Add(point[2]);
                    triangleNormals.Add((float)normal[0]);
                    triangleNormals.Add((float)normal[1]);
                    triangleNormals.Add((float)normal[2]);
                }

                triangleIndices.Add(triangleVertexIndices[hash]);
            }
        }

       
        /// <summary>
        /// Maps a position to a cell of a grid over the bounding box, with 499999 steps per axis,
        /// packed into one ulong.
        /// </summary>
        class PointHasher
        {
            readonly BoundingBox3D _bbox;
            private readonly double xSize;
            private readonly double ySize;
            private readonly double zSize;

            private readonly double minX;
            private readonly double minY;
            private readonly double minZ;

            private const float quantSize = 500000F;

            public PointHasher(BoundingBox3D bbox)
            {
                _bbox = bbox;
                xSize = bbox.Max.X - bbox.Min.X;
                ySize = bbox.Max.Y - bbox.Min.Y;
                zSize = bbox.Max.Z - bbox.Min.Z;

                // A flat axis would divide by zero; a size of 1 keeps its normalized coordinate at
                // 0 for points on that plane.
                xSize = xSize != 0 ? xSize : 1;
                ySize = ySize != 0 ? ySize : 1;
                zSize = zSize != 0 ? zSize : 1;

                minX = bbox.Min.X;
                minY = bbox.Min.Y;
                minZ = bbox.Min.Z;

            }
           
            public Tuple<ulong, ulong> GetHashCode(Vector<double> point, Vector<double> normal)
            {
                var vertHash = GetHashCode(point);

                // Through long: a negative double cast straight to ulong is unspecified (0 under
                // Mono), which made normals differing only in negative components share a key.
                var nx = (ulong)(long)(normal[0] * (quantSize - 1));

                var ny = (ulong)(long)(normal[1] * (quantSize - 1)) * (ulong)(quantSize);


                var nz = (ulong)(long)(normal[2] * (quantSize - 1)) * (ulong)(quantSize) * (ulong)(quantSize);

                // Normal components are weighted by 1, 500000 and 500000² like positions.
                var hashNormal = nx + ny + nz;

                return new Tuple<ulong, ulong>(vertHash, hashNormal);
            }

            public ulong GetHashCode(Vector<double> point)
            {
                var x = (point[0] - minX);
                x /= xSize;

                var y = (point[1] - minY);
                y /= ySize;

                var z = (point[2] - minZ);
                z /= zSize;

                // Example: with x from 0 to 10, x = 5 normalizes to 0.5, and 0.5 × 499999 =
                // 249999.5 truncates to 249999. Points less than one step apart on every axis
                // share a key.
                var dx = (ulong)(x * (quantSize - 1));

                var dy = (ulong)(y * (quantSize - 1)) * (ulong)(quantSize);


                var dz = (ulong)(z * (quantSize - 1)) * (ulong)(quantSize) * (ulong)(quantSize);

                // The largest in-box key is 499999 × (1 + 500000 + 500000²), about 1.25e17, well
                // below the ulong maximum.
                return dx + dy + dz;
            }
        }
    }
}
