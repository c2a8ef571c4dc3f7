// Plain stand-in of the Navisworks API: the application, a document loaded from a JSON model file,
// its view, viewpoints and sectioning. Holds state, renders nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Autodesk.Navisworks.Api.ApplicationParts;
using Autodesk.Navisworks.Api.Clash;
using Autodesk.Navisworks.Api.DocumentParts;
using Autodesk.Navisworks.Api.Interop;
using Newtonsoft.Json;

namespace Autodesk.Navisworks.Api
{
    public enum ViewpointProjection { Perspective, Orthographic }
    public enum ImageGenerationStyle { Full, Scene, ScenePlusOverlay }
    [Flags] public enum ViewRedrawRequests { Render = 1, Overlay = 2, All = 3 }

    public static class Application
    {
        // Stand-in: one empty document is the active and main document until a test or host sets another.
        static Application() { ActiveDocument = MainDocument = new Document(); }
        public static Document ActiveDocument { get; set; }
        public static Document MainDocument { get; set; }
        public static ApplicationVersion Version { get; } = new ApplicationVersion();
        public static ApplicationPlugins Plugins { get; } = new ApplicationPlugins();
    }

    public class Document
    {
        internal Viewpoint current = new Viewpoint();
        internal ClipSet sectioning = new ClipSet();
        internal DocumentClash clash = new DocumentClash();

        public Document()
        {
            ActiveView = new View(this);
            CurrentViewpoint = new DocumentCurrentViewpoint(this);
            Models = new DocumentModels();
            State = new LcOpState(this);
        }

        public View ActiveView { get; }
        public DocumentCurrentViewpoint CurrentViewpoint { get; }
        public DocumentModels Models { get; }
        public Units Units { get; internal set; } = Units.Meters;
        public bool IsClear => Models.Count == 0;
        public LcOpState State { get; }
        public string FileName { get; private set; } = string.Empty;
        public event EventHandler<EventArgs> FileNameChanged;

        /// <summary>Stand-in: loads a JSON model file (format in notes/navisworks-standin.md) into this document and raises FileNameChanged.</summary>
        public void OpenFile(string fileName)
        {
            LoadJson(File.ReadAllText(fileName), Path.GetFileName(fileName));
            FileName = fileName;
            FileNameChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Stand-in: replaces the content with a JSON model given as text.</summary>
        public void LoadJson(string json, string modelName = "model") => ModelFile.Load(this, json, modelName);
    }

    public class View
    {
        readonly Document doc;
        internal View(Document doc) { this.doc = doc; }

        public Viewpoint CreateViewpointCopy() => doc.current.Copy();

        /// <summary>The sectioning as ClipPlaneSet JSON ("Planes" in plane mode, "OrientedBox" in box mode).</summary>
        public string GetClippingPlanes() => JsonConvert.SerializeObject(doc.sectioning, ModelFile.Settings);

        /// <summary>Takes ClipPlaneSet JSON; keys it does not know (AreClippingPlanesPresent...) are skipped.</summary>
        public void SetClippingPlanes(string json) => doc.sectioning = JsonConvert.DeserializeObject<ClipSet>(json);

        /// <summary>A plain grey image of the asked size: nothing is rendered.</summary>
        public Bitmap GenerateImage(ImageGenerationStyle style, int width, int height, bool b)
        {
            var bitmap = new Bitmap(width, height);
            using (var g = Graphics.FromImage(bitmap)) g.Clear(Color.LightGray);
            return bitmap;
        }

        public void RequestDelayedRedraw(ViewRedrawRequests requests) { }
    }

    /// <summary>A camera: position, view direction, up (Z-up, model units), projection and height field.</summary>
    public class Viewpoint
    {
        internal Vector3D direction = new Vector3D(0, 1, 0), up = new Vector3D(0, 0, 1);

        public Point3D Position { get; set; } = new Point3D(0, 0, 0);
        public ViewpointProjection Projection { get; set; } = ViewpointProjection.Perspective;
        /// <summary>Vertical field of view in radians (perspective) or view height in model units (orthographic).</summary>
        public double HeightField { get; set; } = Math.PI / 4;

        /// <summary>{"Position":[x,y,z],"ViewDirection":[x,y,z],"UpDirection":[x,y,z]}</summary>
        public string GetCamera() => JsonConvert.SerializeObject(new { Position = Position.ToArray(), ViewDirection = direction.ToArray(), UpDirection = up.ToArray() });

        public void AlignDirection(UnitVector3D direction)
        {
            this.direction = direction.ToVector3D();
            up = Orthogonal(up);
        }

        public void AlignUp(UnitVector3D up) => this.up = Orthogonal(up.ToVector3D());

        Vector3D Orthogonal(Vector3D v)
        {
            var o = v.Add(direction.Scale(-v.Dot(direction)));
            return o.Length < 1e-9 ? v : o.Scale(1 / o.Length);
        }

        internal Viewpoint Copy() => (Viewpoint)MemberwiseClone();

        /// <summary>A perspective camera at <paramref name="position"/> looking at <paramref name="target"/>, Z up.</summary>
        internal static Viewpoint LookAt(Point3D position, Point3D target)
        {
            var v = new Viewpoint { Position = position };
            v.AlignDirection(new UnitVector3D(new Vector3D(target.X - position.X, target.Y - position.Y, target.Z - position.Z)));
            return v;
        }
    }

    static class VectorExtensions
    {
        internal static Vector3D Add(this Vector3D a, Vector3D b) => new Vector3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
    }

    /// <summary>Sectioning as the plug-in's ClipPlaneSet JSON reads it.</summary>
    class ClipSet
    {
        public string Type = "ClipPlaneSet";
        public int Version = 1;
        public bool Enabled, Linked;
        public List<ClipPlaneData> Planes;
        public BoxData OrientedBox;
    }

    class ClipPlaneData
    {
        public string Type = "ClipPlane";
        public int Version = 1;
        public double[] Normal;
        public double Distance;
        public bool Enabled = true;
    }

    class BoxData
    {
        public double[][] Box;
        public double[] Rotation;
    }
}

namespace Autodesk.Navisworks.Api.ApplicationParts
{
    public class ApplicationVersion
    {
        public int RuntimeMajor { get; } = 21;
        public int RuntimeMinor { get; } = 0;
    }
}

namespace Autodesk.Navisworks.Api.DocumentParts
{
    public class DocumentCurrentViewpoint
    {
        readonly Document doc;
        internal DocumentCurrentViewpoint(Document doc) { this.doc = doc; }
        public Viewpoint CreateCopy() => doc.current.Copy();
        public void CopyFrom(Viewpoint viewpoint) => doc.current = viewpoint.Copy();
    }

    /// <summary>The models of a document: a model file loads as one model whose root item holds the file's items.</summary>
    public class DocumentModels : IEnumerable<Model>
    {
        internal readonly List<Model> models = new List<Model>();
        public int Count => models.Count;
        public IEnumerable<ModelItem> RootItems => models.Select(m => m.RootItem);
        public IEnumerable<ModelItem> RootItemDescendantsAndSelf => RootItems.SelectMany(i => i.DescendantsAndSelf);
        public IEnumerator<Model> GetEnumerator() => models.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
