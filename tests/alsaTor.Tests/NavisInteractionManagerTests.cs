/*
 * Drives NavisInteractionManager against the document in clash-model.json. It covers viewpoints
 * and section planes saved in the asked units and moved back to, the one clash report read and
 * written back, a clash's viewpoint found by GUID, and project units followed across documents.
 * xUnit makes a new instance for each test, so the field initialiser reloads the file and no edit
 * carries over to another test. The collection keeps these tests from running alongside others
 * that share Application's static documents.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using _alsaTorPlugin.Helper;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Clash;
using PluginResources.dataStructures;
using Xunit;
using Units = repoInterface.Units;
using View = repoInterface.dataTypes.customTickets.View;

namespace alsaTor.Tests
{
    /// <summary>
    /// The manager the panes reach Navisworks through, on a stand-in document in millimetres
    /// (data/clash-model.json): a camera, one section plane and a clash test holding Clash1,
    /// "Group A" with Clash2, and Clash3.
    /// </summary>
    [Collection("Navisworks application")]
    public class NavisInteractionManagerTests
    {
        private const string Report = "Walls vs Services";
        private readonly Document document = Open("clash-model.json");
        private readonly NavisInteractionManager manager;

        public NavisInteractionManagerTests()
        {
            manager = new NavisInteractionManager(document);
        }

        private static Document Open(string name)
        {
            var document = new Document();
            document.LoadJson(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name)));
            return document;
        }

        /// <summary>
        /// SaveViewPoint hands its result to a callback, so this returns null unless that callback
        /// has run before the call returns.
        /// </summary>
        private repoInterface.Viewpoint Save(Units units = Units.METRE)
        {
            repoInterface.Viewpoint saved = null;
            manager.SaveViewPoint(units, viewpoint => saved = viewpoint);
            return saved;
        }

        private static void AssertClose(IEnumerable<double> expected, IEnumerable<double> actual)
        {
            Assert.Equal(expected.Count(), actual.Count());
            foreach (var pair in expected.Zip(actual, Tuple.Create))
            {
                Assert.Equal(pair.Item1, pair.Item2, 9);
            }
        }

        /// <summary>
        /// Read again on each use, so it shows how UpdateClashes has rearranged the test's
        /// children.
        /// </summary>
        private ClashTest Test => (ClashTest)document.GetClash().TestsData.Tests[0];

        [Fact]
        public void ASavedViewpointIsInTheAskedUnitsWithYUpAndMovingToItRestoresTheCamera()
        {
            var saved = Save();
            // The file is in millimetres, but asking for metres gives 1, 3, 2; in decimetres the
            // same point is ten times larger.
            AssertClose(new double[] { 1, 3, 2 }, saved.position);
            AssertClose(new double[] { 0, 0, -1 }, saved.view_dir);
            AssertClose(new double[] { 0, 1, 0 }, saved.up);
            AssertClose(new double[] { 10, 30, 20 }, Save(Units.DECIMETRE).position);

            // Resetting the camera first means the restore below actually proves something;
            // otherwise the saved and restored views would match anyway.
            document.CurrentViewpoint.CopyFrom(new Viewpoint());
            manager.MoveViewpoint(saved.ToView(), Units.METRE);

            var restored = Save();
            AssertClose(saved.position, restored.position);
            AssertClose(saved.view_dir, restored.view_dir);
            AssertClose(saved.up, restored.up);
        }

        [Fact]
        public void ClippingPlanesGoOutWithAViewWithoutPlanesAndComeBackWithTheSavedOne()
        {
            var saved = Save();
            var plane = saved.clippingPlanes.Single();
            AssertClose(new double[] { 0, -1, 0 }, plane.normal);
            Assert.Equal(2, plane.distance, 9);

            var withoutPlanes = saved.ToView();
            // A null plane list clears the section plane, and saving afterwards gives an empty
            // list rather than null.
            withoutPlanes.clippingPlanes = null;
            manager.MoveViewpoint(withoutPlanes, Units.METRE);
            Assert.Empty(Save().clippingPlanes);

            manager.MoveViewpoint(saved.ToView(), Units.METRE);
            var back = Save().clippingPlanes.Single();
            AssertClose(plane.normal, back.normal);
            Assert.Equal(2, back.distance, 9);
        }

        [Fact]
        public void ClashesAreReadGroupedAndUngroupedWithTheirIdsAndDistancesInMetres()
        {
            Assert.Equal(new[] { Report }, manager.GetClashReports());

            var clashes = manager.GetClashesFromReport(Report, Units.METRE).ToList();

            Assert.Equal(new[] { "Clash1", "Clash2", "Clash3" }, clashes.Select(c => c.Name));
            Assert.Equal(new[] { null, "Group A", null }, clashes.Select(c => c.Group));
            Assert.Equal(new[] { "Active", "Active", "Reviewed" }, clashes.Select(c => c.Status));
            // These are the file's -25, -10 and -5 mm, given in metres.
            AssertClose(new[] { -0.025, -0.01, -0.005 }, clashes.Select(c => c.Distance));
            AssertClose(new double[] { 0.5, 0.5, 0 }, clashes[0].ClashPoint);
            // Two id types per clash, flattened in clash order: Clash1 gives IFC and DWG, Clash2
            // Revit and DGN, and Clash3 Unknown and IFC.
            Assert.Equal(new[] { "IFC", "DWG", "Revit", "DGN", "Unknown", "IFC" },
                clashes.SelectMany(c => new[] { c.Item1IdType.ToString(), c.Item2IdType.ToString() }));
            Assert.Equal("316520", clashes[1].Item1Id);
        }

        [Fact]
        public void ChangedClashesAreWrittenBackAndAGroupLeftEmptyIsRemoved()
        {
            var clashes = manager.GetClashesFromReport(Report, Units.METRE).ToList();
            // Taking Clash2 out empties Group A, and Clash3 goes into a group that does not exist
            // yet.
            clashes[1].Group = null;
            clashes[2].Group = "Group B";
            clashes[2].Status = "Resolved";
            clashes[2].AssignedTo = "alice";

            manager.UpdateClashes(Report, clashes);

            // Group B is created at the front, the emptied Group A is removed, and Clash2 now
            // stands ungrouped before Clash1.
            Assert.Equal(new[] { "Group B", "Clash2", "Clash1" }, Test.Children.Select(c => c.DisplayName));
            var clash3 = (ClashResult)((ClashResultGroup)Test.Children[0]).Children.Single();
            Assert.Equal(ClashResultStatus.Resolved, clash3.Status);
            Assert.Equal("alice", clash3.AssignedTo);
        }

        [Fact]
        public void SyncingUnchangedClashesBackMovesNone()
        {
            manager.UpdateClashes(Report, manager.GetClashesFromReport(Report, Units.METRE).ToList());

            // Writing back an unchanged list keeps the first order, with no group created, removed
            // or moved.
            Assert.Equal(new[] { "Clash1", "Group A", "Clash3" }, Test.Children.Select(c => c.DisplayName));
        }

        [Fact]
        public void AClashViewpointIsTakenFromTheClashFoundByItsGuid()
        {
            // GetClashViewpoint reads Application's documents, so both are pointed at this one.
            Application.ActiveDocument = Application.MainDocument = document;
            Assert.Null(manager.GetClashViewpoint(new Clash { Guid = Guid.NewGuid() }, Units.METRE));

            View view = null;
            try
            {
                view = manager.GetClashViewpoint(manager.GetClashesFromReport(Report, Units.METRE).ElementAt(1), Units.METRE);
            }
            catch (Exception)
            {
                // Mono lacks the screen and WPF the screenshot needs; by then the camera shows the clash.
            }

            // If the screenshot throws, the camera has already moved, so Save reads the same
            // position, 0.5, 0.5, 1.5 in metres.
            AssertClose(new double[] { 0.5, 0.5, 1.5 }, view?.camera.position ?? Save().position);
        }

        [Fact]
        public void ProjectUnitsFollowTheCurrentDocumentAndAChangeIsAnnounced()
        {
            var raised = new List<string>();
            manager.ActiveDocumentChanged += (sender, args) => raised.Add("document");
            manager.ProjectUnitsChanged += (sender, args) => raised.Add(args.ProjectUnits.ToString());
            Assert.Equal(Units.MILLIMETRE, manager.GetProjectUnits());

            var inches = new Document();
            inches.LoadJson("{\"units\":\"in\"}");
            // The switch to the inches file raises the document event and then a units change that
            // reports INVALID. Passing the same document again raises only the document event,
            // since the units have not changed.
            manager.SetCurrentDoc(inches);
            manager.SetCurrentDoc(inches);

            Assert.Equal(new[] { "document", "INVALID", "document" }, raised);
        }
    }
}
