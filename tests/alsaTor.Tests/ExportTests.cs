using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using _alsaTorPlugin.Helper;
using Autodesk.Navisworks.Api;
using Newtonsoft.Json.Linq;
using PluginResources.dataStructures;
using repoInterface;
using repoInterface.RepoController;
using Xunit;
using Model = repoInterface.Model;
using Units = repoInterface.Units;

namespace alsaTor.Tests
{
    /// <summary>
    /// The export both the Export and the Publish panes start, on a stand-in document in
    /// millimetres holding two items with geometry (Slab, Beam) under a group without any.
    /// </summary>
    [Collection("repoInterface store")]
    public class ExportTests
    {
        private readonly NavisInteractionManager manager;
        private readonly string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bim");

        public ExportTests()
        {
            var document = new Document();
            document.LoadJson(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "export-two-items.json")));
            manager = new NavisInteractionManager(document);
        }

        private Tuple<ExportResults, Exception> Export(Units units, Action<float> progress, NavisInteractionManager exporter = null)
        {
            ExportResults results = null;
            Exception error = null;
            // ExportOptions' initialiser reads Utility's default level of detail, and Utility needs WPF.
            var options = (ExportOptions)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(ExportOptions));
            options.DestPath = file;
            options.Units = units;
            using (var finished = new ManualResetEventSlim())
            {
                (exporter ?? manager).ExportToFile(options, progress, message => { }, (r, ex) =>
                {
                    results = r;
                    error = ex;
                    finished.Set();
                });
                Assert.True(finished.Wait(TimeSpan.FromSeconds(30)));
            }
            return Tuple.Create(results, error);
        }

        private static double[] Numbers(JToken array) => array.Select(v => (double)v).ToArray();

        private static void AssertClose(double[] expected, JToken actual)
        {
            Assert.Equal(expected.Length, actual.Count());
            foreach (var pair in expected.Zip(Numbers(actual), Tuple.Create))
            {
                Assert.Equal(pair.Item1, pair.Item2, 9);
            }
        }

        [Fact]
        public void ExportWritesWorldVerticesInTheChosenUnitsWithSharedOnesMerged()
        {
            var outcome = Export(Units.METRE, p => { });

            Assert.Null(outcome.Item2);
            Assert.Equal(new[] { 2, 2, 0 }, new[] { outcome.Item1.TotalEntities, outcome.Item1.ProcessedEntities, outcome.Item1.SkippedEntities });
            var bim = JObject.Parse(File.ReadAllText(file));
            Assert.Equal("m", (string)bim["units"]);
            Assert.Equal(new[] { "Slab", "Beam" }, bim["items"].Select(i => (string)i["name"]));

            // Slab: two triangles sharing an edge, lifted 500 mm.
            var slab = bim["items"][0];
            Assert.Equal("Level 1", (string)slab["properties"]["Item"]["Layer"]);
            Assert.Equal("4711", (string)slab["properties"]["Element"]["Id"]);
            var mesh = slab["meshes"].Single();
            AssertClose(new double[] { 0, 0, 0.5, 1, 0, 0.5, 0, 1, 0.5, 1, 1, 0.5 }, mesh["vertices"]);
            AssertClose(new double[] { 0, 0, 1, 0, 0, 1, 0, 0, 1, 0, 0, 1 }, mesh["normals"]);
            Assert.Equal(new double[] { 0, 1, 2, 1, 3, 2 }, Numbers(mesh["indices"]));

            // Beam: scaled by 2 and moved 2000 mm along x; two lines sharing a point.
            mesh = bim["items"][1]["meshes"].Single();
            AssertClose(new double[] { 2, 0, 0, 3, 0, 0, 2, 0, 1 }, mesh["vertices"]);
            AssertClose(new double[] { 2, 0, 0, 3, 0, 0, 3, 1, 0 }, mesh["lineVertices"]);
            Assert.Equal(new double[] { 0, 1, 1, 2 }, Numbers(mesh["lineIndices"]));
            File.Delete(file);
        }

        [Fact]
        public void CancelledExportEndsWithTheCancelMessageTheFailedPageShowsAndWritesNoFile()
        {
            var progress = new List<float>();

            var outcome = Export(Units.MILLIMETRE, p =>
            {
                progress.Add(p);
                manager.CancelExport();
            });

            Assert.Null(outcome.Item1);
            Assert.Equal("Failed: Exporting was cancelled by the user", "Failed: " + outcome.Item2.Message);
            Assert.Equal(new[] { 0.5f }, progress);
            Assert.False(File.Exists(file));
        }

        /// <summary>
        /// Each dock pane builds its own manager; the Export and Publish pages hide their buttons
        /// while another pane's export runs.
        /// </summary>
        [Fact]
        public void AnExportRunningInOnePaneIsSeenByTheOtherPanes()
        {
            var otherPane = new NavisInteractionManager(new Document());
            var seen = new List<bool>();

            Assert.Null(Export(Units.METRE, p => seen.Add(otherPane.IsExporting)).Item2);
            manager.IsExporting = false;

            Assert.Equal(new[] { true, true }, seen);
            Assert.False(otherPane.IsExporting);
            File.Delete(file);
        }

        /// <summary>
        /// A file is opened into the same Document, which then raises FileNameChanged, and that
        /// runs SetCurrentDoc; the Export page follows the new project units.
        /// </summary>
        [Fact]
        public void OpeningAFileInOtherUnitsAnnouncesTheNewProjectUnits()
        {
            var document = new Document();
            document.LoadJson("{\"units\":\"mm\"}");
            var paneManager = new NavisInteractionManager(document);
            var announced = new List<Units>();
            paneManager.ProjectUnitsChanged += (sender, args) => announced.Add(args.ProjectUnits);

            document.LoadJson("{\"units\":\"ft\"}");
            paneManager.SetCurrentDoc(document);

            Assert.Equal(Units.FEET, Assert.Single(announced));
        }

        /// <summary>
        /// Two faces sharing an edge, facing -z and -y: a shared spot with another normal is another vertex.
        /// </summary>
        [Fact]
        public void FacesMeetingAtAnEdgeKeepTheirOwnNormals()
        {
            var document = new Document();
            document.LoadJson("{\"units\":\"m\",\"items\":[{\"name\":\"Corner\",\"triangles\":[[0,0,0, 0,1,0, 1,0,0], [0,0,0, 1,0,0, 0,0,1]]}]}");

            Assert.Null(Export(Units.METRE, p => { }, new NavisInteractionManager(document)).Item2);

            var mesh = JObject.Parse(File.ReadAllText(file))["items"][0]["meshes"].Single();
            AssertClose(new double[] { 0, 0, -1, 0, 0, -1, 0, 0, -1, 0, -1, 0, 0, -1, 0, 0, -1, 0 }, mesh["normals"]);
            Assert.Equal(new double[] { 0, 1, 2, 3, 4, 5 }, Numbers(mesh["indices"]));
            File.Delete(file);
        }

        /// <summary>
        /// ModelUploadViewModel.UploadModel's steps (the view model itself needs WPF): export in the
        /// model's units, then upload that file as a revision.
        /// </summary>
        [Fact]
        public void PublishStoresTheExportedFileAsTheNewRevision()
        {
            var controller = SeedServer.Connect(out Model model);
            controller.GetModelStat(model, (stat, ex) => model.units = stat.unit);
            object revisionId = null;

            Assert.Null(Export(model.Units, p => { }).Item2);
            controller.UploadModelRevision(model, file, "rev_C", "exported", (response, ex) =>
            {
                Assert.Null(ex);
                revisionId = response;
            });

            ModelRevision[] revisions = null;
            controller.GetModelRevisions(model, (r, ex) => revisions = r);
            Assert.Equal(revisionId, revisions.Single(r => r.tag == "rev_C")._id);
            byte[] stored = null;
            controller.GetBinaryStream($"{model.teamspace}/{model._id}/revisions/{revisionId}.bim", (stream, ex) => stored = new BinaryReader(stream).ReadBytes((int)stream.Length));
            Assert.Equal(File.ReadAllBytes(file), stored);
            Assert.Equal("mm", (string)JObject.Parse(File.ReadAllText(file))["units"]);
            File.Delete(file);
        }
    }
}
