// Plain stand-in of the Navisworks API: interop glue (current clash issue) and the COM primitive
// bridge that replays the triangles and lines a model file holds. Holds state, renders nothing.
using System;
using System.Collections;
using System.Linq;
using Autodesk.Navisworks.Api.Clash;
using Autodesk.Navisworks.Api.Interop.ComApi;

namespace Autodesk.Navisworks.Api.Interop
{
    public class LcOpState
    {
        internal readonly Document document;
        internal LcOpState(Document document) { this.document = document; }
    }

    public class LcClCurrentIssue
    {
        readonly Document document;
        SavedItem current;
        LcClCurrentIssue(Document document) { this.document = document; }

        public static LcClCurrentIssue GetInstance(LcOpState state) => new LcClCurrentIssue(state.document);

        public void SetCurrentIssueFromSavedItem(SavedItem item, int index, bool b) => current = item;

        /// <summary>Moves the document's current viewpoint to the clash's view (its stored one, or a view from
        /// two metres off its centre), so the next CreateViewpointCopy gives the clash view.</summary>
        public void OnGotFocus()
        {
            if (!(current is ClashResult r)) return;
            var d = 2 * UnitConversion.ScaleFactor(Units.Meters, document.Units);
            document.current = r.viewpoint?.Copy() ?? Viewpoint.LookAt(r.Center.Add(new Vector3D(d, -d, d)), r.Center);
        }
    }
}

namespace Autodesk.Navisworks.Api.ComApi
{
    /// <summary>Path from a model item to its COM fragments.</summary>
    public static class ComApiBridge
    {
        public static InwOaPath ToInwOaPath(ModelItem item) => new Path(item);

        class Path : InwOaPath
        {
            readonly ModelItem item;
            public Path(ModelItem item) { this.item = item; }
            /// <summary>One fragment holding all the item's triangles and lines; none for an item without geometry.</summary>
            public IEnumerable Fragments() => item.HasGeometry ? new[] { new Fragment(item) } : new Fragment[0];
        }

        class Fragment : InwOaFragment3
        {
            readonly ModelItem item;
            public Fragment(ModelItem item) { this.item = item; }

            public object GetLocalToWorldMatrix() => new Transform { Matrix = item.matrix.ToArray() };

            public void GenerateSimplePrimitives(nwEVertexProperty properties, InwSimplePrimitivesCB callback)
            {
                callback.SetMatrix((InwLTransform3f3)GetLocalToWorldMatrix());
                foreach (var t in item.triangles)
                {
                    var a = new Vector3D(t[0], t[1], t[2]);
                    var n = new Vector3D(t[3], t[4], t[5]).Add(a.Negate()).Cross(new Vector3D(t[6], t[7], t[8]).Add(a.Negate()));
                    n = n.Length == 0 ? new Vector3D(0, 0, 1) : n.Scale(1 / n.Length);
                    callback.Triangle(new Vertex(t, 0, n), new Vertex(t, 3, n), new Vertex(t, 6, n));
                }
                var none = new Vector3D(0, 0, 0);
                foreach (var l in item.lines) callback.Line(new Vertex(l, 0, none), new Vertex(l, 3, none));
            }
        }

        class Transform : InwLTransform3f3 { public object Matrix { get; set; } }

        /// <summary>coord and normal are 1-based arrays of boxed float, as COM hands them.</summary>
        class Vertex : InwSimpleVertex
        {
            public Vertex(double[] c, int o, Vector3D n) { coord = Floats(c[o], c[o + 1], c[o + 2]); normal = Floats(n.X, n.Y, n.Z); }
            public object coord { get; }
            public object normal { get; }

            static Array Floats(params double[] v)
            {
                var a = Array.CreateInstance(typeof(float), new[] { 3 }, new[] { 1 });
                for (int i = 0; i < 3; i++) a.SetValue((float)v[i], i + 1);
                return a;
            }
        }
    }
}

namespace Autodesk.Navisworks.Api.Interop.ComApi
{
    public enum nwEVertexProperty { eNORMAL = 1, eCOLOR = 2, eTEX_COORD = 4 }

    public interface InwSimplePrimitivesCB
    {
        void Line(InwSimpleVertex v1, InwSimpleVertex v2);
        void Point(InwSimpleVertex v1);
        void SnapPoint(InwSimpleVertex v1);
        void SetMatrix(InwLTransform3f3 matrix);
        void Triangle(InwSimpleVertex v1, InwSimpleVertex v2, InwSimpleVertex v3);
    }

    public interface InwSimpleVertex
    {
        object coord { get; }
        object normal { get; }
    }

    /// <summary>Matrix: 16 doubles, column-major (translation at 12..14).</summary>
    public interface InwLTransform3f3
    {
        object Matrix { get; }
    }

    public interface InwOaPath
    {
        /// <summary>The path's fragments (InwOaFragment3).</summary>
        IEnumerable Fragments();
    }

    public interface InwOaFragment3
    {
        /// <summary>An InwLTransform3f3 with the item's local-to-world matrix (the one GenerateSimplePrimitives sets first).</summary>
        object GetLocalToWorldMatrix();

        /// <summary>Calls SetMatrix with the item's local-to-world matrix, then Triangle/Line for each primitive in local coordinates.</summary>
        void GenerateSimplePrimitives(nwEVertexProperty properties, InwSimplePrimitivesCB callback);
    }
}
