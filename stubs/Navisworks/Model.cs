// Plain stand-in of the Navisworks API: model items with properties and geometry, saved items,
// and the reader of the JSON model file. Holds state, renders nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Autodesk.Navisworks.Api.Clash;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Autodesk.Navisworks.Api
{
    public class Model
    {
        internal Model(ModelItem root) { RootItem = root; }
        public ModelItem RootItem { get; }
    }

    public class ModelItem
    {
        internal readonly List<ModelItem> children = new List<ModelItem>();
        /// <summary>Local-to-world matrix, 16 values column-major (translation at 12..14).</summary>
        internal double[] matrix = { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };
        /// <summary>9 local coordinates per triangle, 6 per line.</summary>
        internal List<double[]> triangles = new List<double[]>(), lines = new List<double[]>();

        public string DisplayName { get; internal set; }
        /// <summary>The model file's "class", else "Geometry" for an item with geometry and "Group" for one without.</summary>
        public string ClassDisplayName { get; internal set; }
        public ModelItem Parent { get; internal set; }
        public PropertyCategoryCollection PropertyCategories { get; } = new PropertyCategoryCollection();
        public IEnumerable<ModelItem> Children => children;
        public IEnumerable<ModelItem> Descendants => children.SelectMany(c => c.DescendantsAndSelf);
        public IEnumerable<ModelItem> DescendantsAndSelf => new[] { this }.Concat(Descendants);
        public bool HasGeometry => triangles.Count + lines.Count > 0;

        /// <summary>World box of the item's geometry and its descendants'; a zero box when there is none.</summary>
        public BoundingBox3D BoundingBox()
        {
            var pts = DescendantsAndSelf.SelectMany(i => i.triangles.Concat(i.lines).SelectMany(c => Enumerable.Range(0, c.Length / 3).Select(k => i.ToWorld(c, 3 * k)))).ToList();
            if (pts.Count == 0) return new BoundingBox3D(new Point3D(0, 0, 0), new Point3D(0, 0, 0));
            return new BoundingBox3D(new Point3D(pts.Min(p => p[0]), pts.Min(p => p[1]), pts.Min(p => p[2])),
                new Point3D(pts.Max(p => p[0]), pts.Max(p => p[1]), pts.Max(p => p[2])));
        }

        internal double[] ToWorld(double[] c, int o)
        {
            var m = matrix;
            return Enumerable.Range(0, 3).Select(r => m[r] * c[o] + m[4 + r] * c[o + 1] + m[8 + r] * c[o + 2] + m[12 + r]).ToArray();
        }
    }

    public class PropertyCategoryCollection : IEnumerable<PropertyCategory>
    {
        internal readonly List<PropertyCategory> categories = new List<PropertyCategory>();

        /// <summary>The property, or null when the category or property is absent.</summary>
        public DataProperty FindPropertyByDisplayName(string categoryDisplayName, string propertyDisplayName) =>
            categories.Where(c => c.DisplayName == categoryDisplayName).SelectMany(c => c.Properties).FirstOrDefault(p => p.DisplayName == propertyDisplayName);

        public IEnumerator<PropertyCategory> GetEnumerator() => categories.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class PropertyCategory
    {
        public string DisplayName { get; internal set; }
        public IEnumerable<DataProperty> Properties { get; internal set; }
    }

    public class DataProperty
    {
        public string DisplayName { get; internal set; }
        public VariantData Value { get; internal set; }
    }

    /// <summary>A property value: a display string, an Int32, a double or a boolean.</summary>
    public class VariantData
    {
        /// <summary>
        /// Only a string, an Int32, a double or a boolean is ever held here. The Navisworks
        /// VariantData also carries kinds such as lengths, angles, dates and named constants. This
        /// stub has none of those, and ModelFile.Value turns each JSON number into an Int32 or a
        /// double only.
        /// </summary>
        readonly object value;
        internal VariantData(object value) { this.value = value; }
        public bool IsDisplayString => value is string;
        public bool IsInt32 => value is int;
        public bool IsDouble => value is double;
        public bool IsBoolean => value is bool;
        public string ToDisplayString() => (string)value;
        public int ToInt32() => (int)value;
        public double ToDouble() => (double)value;
        public bool ToBoolean() => (bool)value;
        /// <summary>The value as invariant text.</summary>
        public override string ToString() => Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    public class SavedItem
    {
        public string DisplayName { get; set; }
        public Guid Guid { get; internal set; } = Guid.NewGuid();
        public GroupItem Parent { get; internal set; }

        /// <summary>A deep copy with no parent.</summary>
        public SavedItem CreateCopy()
        {
            var copy = (SavedItem)MemberwiseClone();
            copy.Parent = null;
            if (copy is GroupItem g)
            {
                var old = g.Children.ToList();
                g.Children = new SavedItemCollection();
                foreach (var c in old) g.Children.Insert(g, g.Children.Count, c.CreateCopy());
            }
            return copy;
        }
    }

    public class GroupItem : SavedItem
    {
        public SavedItemCollection Children { get; internal set; } = new SavedItemCollection();
    }

    public class SavedItemCollection : IEnumerable<SavedItem>
    {
        readonly List<SavedItem> items = new List<SavedItem>();
        public int Count => items.Count;
        public SavedItem this[int index] => items[index];
        public int IndexOf(SavedItem item) => items.IndexOf(item);
        public IEnumerator<SavedItem> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        internal void Insert(GroupItem owner, int index, SavedItem item)
        {
            items.Insert(index, item);
            item.Parent = owner;
        }

        internal void Remove(SavedItem item)
        {
            items.Remove(item);
            item.Parent = null;
        }
    }

    /// <summary>Reads the JSON model file into a document.</summary>
    static class ModelFile
    {
        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };

        class FileData
        {
            public string units;
            public List<ItemData> items;
            public List<ResultData> clashTests;
            public ViewData viewpoint;
            public ClipSet sectioning;
        }

        class ItemData
        {
            public string name, @class;
            public JObject properties;
            public double[] transform;
            public List<double[]> triangles, lines;
            public List<ItemData> children;
        }

        /// <summary>A clash test, a group (both have "results") or a result.</summary>
        class ResultData
        {
            public string name, item1, item2, status, assignedTo, approvedBy;
            public Guid? guid;
            public DateTime? approvedTime;
            public double[] center;
            public double distance;
            public ViewData viewpoint;
            public List<ResultData> results;
        }

        class ViewData
        {
            public double[] position, direction, up;
            public ViewpointProjection projection;
            public double? heightField;

            internal Viewpoint ToViewpoint()
            {
                var v = new Viewpoint { Position = P(position), Projection = projection };
                if (heightField.HasValue) v.HeightField = heightField.Value;
                if (direction != null) v.AlignDirection(new UnitVector3D(P(direction).ToVector3D()));
                if (up != null) v.AlignUp(new UnitVector3D(P(up).ToVector3D()));
                return v;
            }
        }

        static Point3D P(double[] a) => a == null ? new Point3D(0, 0, 0) : new Point3D(a[0], a[1], a[2]);

        static readonly Dictionary<string, Units> shortUnits = new Dictionary<string, Units>
        {
            { "m", Units.Meters }, { "cm", Units.Centimeters }, { "mm", Units.Millimeters }, { "ft", Units.Feet }, { "in", Units.Inches },
            { "yd", Units.Yards }, { "km", Units.Kilometers }, { "mi", Units.Miles }, { "um", Units.Micrometers }
        };

        internal static void Load(Document doc, string json, string modelName)
        {
            var f = JsonConvert.DeserializeObject<FileData>(json);
            doc.Units = f.units == null ? Units.Meters : shortUnits.TryGetValue(f.units, out var u) ? u : (Units)Enum.Parse(typeof(Units), f.units, true);
            var root = Item(new ItemData { name = modelName, children = f.items }, null);
            doc.Models.models.Clear();
            doc.Models.models.Add(new Model(root));
            var all = root.DescendantsAndSelf.ToList();
            ModelItem Find(string name) => all.FirstOrDefault(i => i.DisplayName == name);

            doc.clash = new DocumentClash();
            var tests = doc.clash.TestsData;
            foreach (var t in f.clashTests ?? new List<ResultData>())
            {
                var test = new ClashTest { DisplayName = t.name };
                tests.Tests.Insert(tests.root, tests.Tests.Count, test);
                foreach (var r in t.results ?? new List<ResultData>())
                {
                    SavedItem child = r.results == null ? Result(r, t.name, Find) : (SavedItem)new ClashResultGroup { DisplayName = r.name };
                    test.Children.Insert(test, test.Children.Count, child);
                    foreach (var gr in r.results ?? new List<ResultData>())
                        ((GroupItem)child).Children.Insert((GroupItem)child, ((GroupItem)child).Children.Count, Result(gr, t.name, Find));
                }
            }
            doc.current = f.viewpoint?.ToViewpoint() ?? new Viewpoint();
            doc.sectioning = f.sectioning ?? new ClipSet();
        }

        static ModelItem Item(ItemData d, ModelItem parent)
        {
            var item = new ModelItem { DisplayName = d.name, Parent = parent };
            if (d.transform != null) item.matrix = d.transform;
            if (d.triangles != null) item.triangles = d.triangles;
            if (d.lines != null) item.lines = d.lines;
            foreach (var c in d.properties?.Properties() ?? Enumerable.Empty<JProperty>())
                item.PropertyCategories.categories.Add(new PropertyCategory
                {
                    DisplayName = c.Name,
                    Properties = ((JObject)c.Value).Properties().Select(p => new DataProperty { DisplayName = p.Name, Value = Value(p.Value) }).ToList()
                });
            foreach (var c in d.children ?? new List<ItemData>()) item.children.Add(Item(c, item));
            item.ClassDisplayName = d.@class ?? (item.HasGeometry ? "Geometry" : "Group");
            return item;
        }

        static VariantData Value(JToken v) => new VariantData(
            v.Type == JTokenType.Integer ? (object)v.Value<int>() : v.Type == JTokenType.Float ? (object)v.Value<double>() :
            v.Type == JTokenType.Boolean ? (object)v.Value<bool>() : v.ToString());

        static ClashResult Result(ResultData r, string testName, Func<string, ModelItem> find) => new ClashResult
        {
            DisplayName = r.name,
            // Without a guid in the file, one is derived from the test and result names so it stays the same on every load.
            Guid = r.guid ?? new Guid(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(testName + "/" + r.name))),
            CompositeItem1 = find(r.item1),
            CompositeItem2 = find(r.item2),
            Status = r.status == null ? ClashResultStatus.New : (ClashResultStatus)Enum.Parse(typeof(ClashResultStatus), r.status),
            AssignedTo = r.assignedTo ?? string.Empty,
            ApprovedBy = r.approvedBy ?? string.Empty,
            ApprovedTime = r.approvedTime ?? ClashResult.NotApproved,
            Center = P(r.center),
            Distance = r.distance,
            viewpoint = r.viewpoint?.ToViewpoint()
        };
    }
}
