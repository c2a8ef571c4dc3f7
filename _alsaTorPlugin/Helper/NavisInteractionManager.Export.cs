using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.ComApi;
using Autodesk.Navisworks.Api.Interop.ComApi;

using _alsaTorPlugin.Utils;

using LitJson;

using PluginResources.dataStructures;

namespace _alsaTorPlugin.Helper
{
    /// <summary>
    /// Export to a .bim file: UTF-8 JSON holding the units and, per item with geometry, its name,
    /// properties and one mesh per fragment, in the document's world frame scaled to the chosen units.
    /// </summary>
    public partial class NavisInteractionManager
    {
        private volatile bool exportCancelled;

        /// <summary>
        /// The pages clear it themselves when they are done (Publish only after its upload).
        /// Static: every pane has its own manager, and one export blocks them all.
        /// </summary>
        public bool IsExporting { get { return exporting; } set { exporting = value; } }
        private static volatile bool exporting;

        public void CancelExport()
        {
            exportCancelled = true;
        }

        /// <summary>
        /// Returns at once; the export runs on a worker thread and ends with done(results, null)
        /// or done(null, ex). The file is written only when every item has been collected, so a
        /// cancelled or failed export leaves none.
        /// </summary>
        public void ExportToFile(ExportOptions options, Action<float> progress, Action<string> message, Action<ExportResults, Exception> done)
        {
            exportCancelled = false;
            IsExporting = true;
            var exportedDocument = document;
            Task.Run(() =>
            {
                ExportResults results;
                try
                {
                    results = Export(exportedDocument, options, progress, message);
                }
                catch (Exception ex)
                {
                    done(null, ex);
                    return;
                }
                done(results, null);
            });
        }

        private ExportResults Export(Document exportedDocument, ExportOptions options, Action<float> progress, Action<string> message)
        {
            var scale = UnitsHelper.GetNavisToRepoScalingFactor(exportedDocument.Units, options.Units);
            var items = exportedDocument.Models.RootItemDescendantsAndSelf.Where(i => i.HasGeometry).ToList();
            var results = new ExportResults { TotalEntities = items.Count };

            var json = new StringBuilder();
            var writer = new JsonWriter(json);
            writer.WriteObjectStart();
            writer.WritePropertyName("units");
            writer.Write(GetUnitsName(options.Units));
            writer.WritePropertyName("items");
            writer.WriteArrayStart();

            message("Collecting geometry");
            for (int i = 0; i < items.Count; i++)
            {
                if (exportCancelled)
                {
                    throw new OperationCanceledException(PluginResources.resources.Constants.MessageboxStrings.ExportCancelled);
                }

                var item = items[i];
                var meshes = ComApiBridge.ToInwOaPath(item).Fragments().Cast<InwOaFragment3>()
                    .Select(fragment =>
                    {
                        // The fragment sets its local-to-world matrix on the helper before its primitives.
                        var helper = new GeometryHelper(item.BoundingBox());
                        fragment.GenerateSimplePrimitives(nwEVertexProperty.eNORMAL, helper);
                        return helper;
                    })
                    .Where(helper => helper.triangleIndices.Count > 0 || helper.lineIndices.Count > 0)
                    .ToList();

                // Points, text and the like give no triangles or lines.
                if (meshes.Count == 0)
                {
                    results.AddUnsupportedType(typeof(ModelItem));
                }
                else
                {
                    WriteItem(writer, item, meshes, scale);
                    results.ProcessedEntities++;
                }
                progress((float)(i + 1) / items.Count);
            }

            writer.WriteArrayEnd();
            writer.WriteObjectEnd();

            message("Writing file");
            File.WriteAllText(options.DestPath, json.ToString(), new UTF8Encoding(false));
            return results;
        }

        private static void WriteItem(JsonWriter writer, ModelItem item, List<GeometryHelper> meshes, double scale)
        {
            writer.WriteObjectStart();
            writer.WritePropertyName("name");
            writer.Write(item.DisplayName);

            writer.WritePropertyName("properties");
            writer.WriteObjectStart();
            foreach (var category in item.PropertyCategories)
            {
                writer.WritePropertyName(category.DisplayName);
                writer.WriteObjectStart();
                foreach (var property in category.Properties)
                {
                    writer.WritePropertyName(property.DisplayName);
                    writer.Write(property.Value.IsDisplayString ? property.Value.ToDisplayString() : property.Value.ToString());
                }
                writer.WriteObjectEnd();
            }
            writer.WriteObjectEnd();

            writer.WritePropertyName("meshes");
            writer.WriteArrayStart();
            foreach (var mesh in meshes)
            {
                writer.WriteObjectStart();
                writer.WritePropertyName("vertices");
                WriteArray(writer, mesh.triangleVertices, v => writer.Write(v * scale));
                writer.WritePropertyName("normals");
                WriteArray(writer, mesh.triangleNormals, n => writer.Write(n));
                writer.WritePropertyName("indices");
                WriteArray(writer, mesh.triangleIndices, i => writer.Write(i));
                writer.WritePropertyName("lineVertices");
                WriteArray(writer, mesh.lineVertices, v => writer.Write(v * scale));
                writer.WritePropertyName("lineIndices");
                WriteArray(writer, mesh.lineIndices, i => writer.Write(i));
                writer.WriteObjectEnd();
            }
            writer.WriteArrayEnd();
            writer.WriteObjectEnd();
        }

        private static void WriteArray<T>(JsonWriter writer, List<T> values, Action<T> write)
        {
            writer.WriteArrayStart();
            values.ForEach(write);
            writer.WriteArrayEnd();
        }

        /// <summary>
        /// The unit names the server's models carry.
        /// </summary>
        private static string GetUnitsName(repoInterface.Units units)
        {
            switch (units)
            {
                case repoInterface.Units.MILLIMETRE:
                    return "mm";
                case repoInterface.Units.CENTIMETRE:
                    return "cm";
                case repoInterface.Units.DECIMETRE:
                    return "dm";
                case repoInterface.Units.FEET:
                    return "ft";
                default:
                    return "m";
            }
        }
    }
}
