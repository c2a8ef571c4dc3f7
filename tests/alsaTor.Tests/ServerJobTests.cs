using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using PluginResources.dataStructures;
using PluginResources.viewModels.helpers;
using repoInterface;
using repoInterface.RepoController;
using repoInterface.dataTypes.customTickets;
using Xunit;

namespace alsaTor.Tests
{
    /// <summary>
    /// Ticket edits as the pages send them (TicketExtensions builds the JSON and waits for the
    /// server's reply), against a copy of the seed store logged in as the README's user.
    /// </summary>
    [Collection("repoInterface store")]
    public class ServerJobTests
    {
        private readonly RepoController controller;
        private readonly StateManager stateManager;
        private readonly Model model;

        public ServerJobTests()
        {
            controller = SeedServer.Connect(out model);

            // StateManager's constructor reads the plug-in name through Utility, which needs WPF.
            SeedServer.FailUtilityLoadOnce();
            stateManager = (StateManager)FormatterServices.GetUninitializedObject(typeof(StateManager));
            Set("Controller", controller);
            Set("PluginType", PluginType.ISSUES);
        }

        private void Set(string property, object value) =>
            typeof(StateManager).GetField($"<{property}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(stateManager, value);

        private IssueDetails Issue(string name) =>
            SeedServer.Fetch<List<IssueDetails>>(cb => controller.GetIssuesList(model, cb)).First(i => i.name == name);

        [Fact]
        public void IssueFieldEditGetsTheServersChangeCommentAndKeepsIt()
        {
            IssueDetails issue = Issue("Missing fire damper");
            TicketComment comment = null;

            issue.UpdateTicketProperty(stateManager, model, "priority", "low", c => comment = c);
            issue.UpdateTicketProperty(stateManager, model, "assigned_roles", new List<string> { "Architect", "Site Manager" }, c => { });

            Assert.Equal(new[] { "priority", "medium", "low", "demo" }, new[] { comment.action.property, comment.action.from, comment.action.to, comment.owner });
            Assert.Equal(new[] { "Architect", "Site Manager" }, issue.assigned_roles);
            IssueDetails stored = Issue("Missing fire damper");
            Assert.Equal("low", stored.priority);
            Assert.Equal("Architect, Site Manager", stored.comments.Last().action.to);
        }

        [Fact]
        public void NewViewpointScreenshotBecomesTheStoredThumbnail()
        {
            IssueDetails issue = Issue("Stair headroom too low");
            string oldThumbnail = issue.thumbnail;
            byte[] png = { 137, 80, 78, 71, 1, 2, 3 };
            issue.viewpoint.screenshot = Convert.ToBase64String(png);
            TicketComment comment = null;

            issue.UpdateTicketProperty(stateManager, model, "viewpoint", (object)issue.viewpoint, c => comment = c);

            Assert.Equal("viewpoint", comment.action.property);
            string thumbnail = Issue("Stair headroom too low").thumbnail;
            Assert.NotEqual(oldThumbnail, thumbnail);
            Stream stream = SeedServer.Fetch<Stream>(cb => controller.GetBinaryStream(thumbnail, cb));
            Assert.Equal(png, new BinaryReader(stream).ReadBytes(16));
        }

        [Fact]
        public void CustomTicketValuesReachTheirSectionInTheTemplatesTypes()
        {
            CustomTicket ticket = SeedServer.Fetch<IEnumerable<CustomTicket>>(cb => controller.GetCustomTicketsInModel(model, new string[0], "Created at", true, cb))
                .First(t => t.title == "Cracked slab edge");

            // As the boolean and coords property pages send them: bool.ToString() and JSON text.
            ticket.UpdateTicketProperty("Safety critical", false.ToString(), "properties", stateManager, model);
            ticket.UpdateTicketProperty("Checked", true.ToString(), "Inspection", stateManager, model);
            ticket.UpdateTicketProperty("Location", JSONHelper.SerializeJson(new List<double> { 1, 2.5, 3 }), "Inspection", stateManager, model);
            ticket.UpdateTicketProperty("title", "Cracked slab edge, level 2", null, stateManager, model);

            CustomTicket stored = SeedServer.Fetch<CustomTicket>(cb => controller.GetCustomTicket(model, ticket._id, cb));
            Assert.Equal("Cracked slab edge, level 2", stored.title);
            Assert.Equal(false, stored.properties["Safety critical"]);
            Assert.Equal(true, stored.modules["Inspection"]["Checked"]);
            Assert.Equal(new List<double> { 1, 2.5, 3 }, stored.GetPropertyValue<List<double>>("Location", "Inspection"));
        }
    }
}
