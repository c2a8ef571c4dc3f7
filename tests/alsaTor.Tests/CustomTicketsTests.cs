using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using _alsaTorPlugin.Helper;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Clash;
using PluginResources.dataStructures;
using PluginResources.viewModels.customTickets.clashDetection;
using repoInterface;
using repoInterface.RepoController;
using repoInterface.dataTypes.customTickets;
using Xunit;
using Model = repoInterface.Model;
using Units = repoInterface.Units;

namespace alsaTor.Tests
{
    /// <summary>
    /// Clash sync as the clash window runs it: the stand-in document's clash test (data/clash-model.json)
    /// against the seed store's "Clash" template, paired by the clash GUID through ClashTicketTuple.
    /// </summary>
    [Collection("repoInterface store")]
    public class CustomTicketsTests
    {
        private const string Report = "Walls vs Services";
        private readonly RepoController controller;
        private readonly NavisInteractionManager manager;
        private readonly Document document = new Document();
        private readonly CustomTicketTemplate template;
        private readonly Model model;

        public CustomTicketsTests()
        {
            controller = SeedServer.Connect(out model);
            template = SeedServer.Fetch<List<CustomTicketTemplate>>(cb => controller.GetCustomTicketTemplatesInModel(model, cb)).Single(t => t.modules.Any(m => m.type == "clash"));

            document.LoadJson(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "clash-model.json")));
            manager = new NavisInteractionManager(document);

            // ClashTicketTuple names Utility (WPF) on the approval-date path, which these clashes never take.
            SeedServer.FailUtilityLoadOnce();
        }

        /// <summary>
        /// Pairs the report's clashes with the template's tickets by "clash.GUID", as the clash
        /// window does.
        /// </summary>
        private List<ClashTicketTuple> Pairs()
        {
            var tickets = SeedServer.Fetch<IEnumerable<CustomTicket>>(cb => controller.GetCustomTicketsInModel(model, new[] { "clash.GUID" }, "Created at", true, cb))
                .Where(t => t.type == template._id).ToDictionary(t => t.GetPropertyValue<string>("GUID", "clash"));
            return manager.GetClashesFromReport(Report, model.Units)
                .Select(c => new ClashTicketTuple(tickets.TryGetValue(c.Guid.ToString(), out var t) ? t : null, c)).ToList();
        }

        private void Import()
        {
            // A manager on an empty document has no clash view to add (the real one needs a screen).
            var noViews = new NavisInteractionManager(new Document());
            var toImport = Pairs().Where(p => p.IsImportTo3DRepo).Select(p => p.GetTicketObjToImport(template, noViews, model.Units)).ToList();
            Assert.Equal(3, toImport.Count);
            controller.ImportCustomTickets(model, toImport, template._id, (ids, ex) => Assert.Null(ex));
        }

        [Fact]
        public void ImportedClashesPairWithTheirTicketsUnchangedAndAHostChangeUpdatesTheTicket()
        {
            Import();
            Assert.All(Pairs(), p => Assert.False(p.IsImportTo3DRepo || p.IsUpdate));

            var tests = document.GetClash().TestsData;
            var clash3 = (ClashResult)((ClashTest)tests.Tests[0]).Children[2];
            tests.TestsEditResultStatus(clash3, ClashResultStatus.Approved);
            tests.TestsEditResultAssignedTo(clash3, "jsmith");
            // A re-run moved the first clash: its ticket still holds the old point and distance.
            controller.UpdateCustomTicket(model, Pairs()[0].Ticket._id,
                "{\"modules\":{\"clash\":{\"Clash Point\":[0,0,0],\"Distance (m)\":9.5}}}", (t, ex) => Assert.Null(ex));

            var updates = Pairs().Where(p => p.IsUpdate).Select(p => p.GetChangesToTicket(template)).ToList();
            controller.UpdateManyCustomTickets(model, updates, template._id, ex => Assert.Null(ex));

            Assert.All(Pairs(), p => Assert.False(p.IsUpdate));
            var ticket = Pairs()[2].Ticket;
            Assert.Equal(new[] { "Approved", "Approved", "jsmith" },
                new[] { (string)ticket.properties["Status"], ticket.GetPropertyValue<string>("Status", "clash"), ticket.GetPropertyValue<string>("Assigned to", "clash") });
        }

        [Fact]
        public void TicketValuesChangedOnTheServerAreWrittenBackIntoTheClashTest()
        {
            Import();
            var ticket = Pairs()[0].Ticket;
            controller.UpdateCustomTicket(model, ticket._id,
                "{\"title\":\"Wall/Duct\",\"modules\":{\"clash\":{\"Status\":\"Resolved\",\"Group\":\"Level 1\"}}}", (t, ex) => Assert.Null(ex));

            manager.UpdateClashes(Report, Pairs().Where(p => p.IsUpdate).Select(p => p.GetClashObjToUpdate()).ToList());

            Assert.All(Pairs(), p => Assert.False(p.IsUpdate));
            var group = (ClashResultGroup)((ClashTest)document.GetClash().TestsData.Tests[0]).Children[0];
            var clash = (ClashResult)group.Children.Single();
            Assert.Equal(new[] { "Level 1", "Wall/Duct", "Resolved" }, new[] { group.DisplayName, clash.DisplayName, clash.Status.ToString() });
        }

        /// <summary>
        /// The clash window itself: a Clash ticket made with New has no clash GUID and pairs with
        /// nothing, and Refresh with the same report kept pairs the host's changed clash again.
        /// </summary>
        [Fact]
        public void TheClashWindowSkipsATicketWithoutAGuidAndPairsAgainOnRefresh()
        {
            Import();
            var tickets = SeedServer.Fetch<IEnumerable<CustomTicket>>(cb => controller.GetCustomTicketsInModel(model, new[] { "clash.GUID" }, "Created at", true, cb)).ToList();
            tickets.Add(new CustomTicket { _id = "made-with-new", type = template._id, title = "Made with New" });
            var window = new ClashDetectionWindowViewModel(model, SeedServer.StateManager(controller, manager), new List<CustomTicketTemplate> { template }, tickets, then => then());
            window.ChangeSyncModeCommand.Execute(SyncMode.SyncTo3dRepo);
            Assert.Equal(new[] { 0, 0 }, new[] { window.NewItems.ItemsCount, window.UpdateItems.ItemsCount });

            var tests = document.GetClash().TestsData;
            tests.TestsEditResultStatus((ClashResult)((ClashTest)tests.Tests[0]).Children[2], ClashResultStatus.Approved);
            window.RefreshCommand.Execute(null);

            Assert.Equal(1, window.UpdateItems.ItemsCount);
        }
    }
}
