/*
 * Drives ticket edits through the same extension methods and property view models the pages use,
 * then reads the ticket back from the server to check what was stored. The checks never look only
 * at the edited objects. xUnit builds a new instance for each test, so the constructor gives every
 * test its own fresh copy of the seed store and its own login. The helpers rely on each controller
 * callback having run by the time the call returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PluginResources.dataStructures;
using PluginResources.viewModels.customTickets.properties;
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
        /// <summary>
        /// The StateManager is built from this controller, so edits made through it reach the same
        /// store copy that the assertions read.
        /// </summary>
        private readonly RepoController controller;
        private readonly StateManager stateManager;
        private readonly Model model;

        public ServerJobTests()
        {
            controller = SeedServer.Connect(out model);
            stateManager = SeedServer.StateManager(controller);
        }

        /// <summary>
        /// Fetches the whole issue list again on every call, so a second call sees the stored state
        /// rather than the local object; First throws if no issue has this name.
        /// </summary>
        private IssueDetails Issue(string name) =>
            SeedServer.Fetch<List<IssueDetails>>(cb => controller.GetIssuesList(model, cb)).First(i => i.name == name);

        private CustomTicket Ticket(string title)
        {
            // The list lookup only supplies the id; the ticket itself then comes from a separate
            // fetch by that id.
            string id = SeedServer.Fetch<IEnumerable<CustomTicket>>(cb => controller.GetCustomTicketsInModel(model, new string[0], "Created at", true, cb)).First(t => t.title == title)._id;
            return SeedServer.Fetch<CustomTicket>(cb => controller.GetCustomTicket(model, id, cb));
        }

        [Fact]
        public void IssueFieldEditGetsTheServersChangeCommentAndKeepsIt()
        {
            IssueDetails issue = Issue("Missing fire damper");
            TicketComment comment = null;

            // Only this first edit's reply comment is captured; the second edit's callback ignores
            // its comment.
            issue.UpdateTicketProperty(stateManager, model, "priority", "low", c => comment = c);
            issue.UpdateTicketProperty(stateManager, model, "assigned_roles", new List<string> { "Architect", "Site Manager" }, c => { });

            // The seed issue's priority is "medium", so the reply comment records medium to low,
            // owned by the logged-in user "demo".
            Assert.Equal(new[] { "priority", "medium", "low", "demo" }, new[] { comment.action.property, comment.action.from, comment.action.to, comment.owner });
            Assert.Equal(new[] { "Architect", "Site Manager" }, issue.assigned_roles);
            IssueDetails stored = Issue("Missing fire damper");
            Assert.Equal("low", stored.priority);
            // In the stored change comment, the list value appears as one comma-joined string.
            Assert.Equal("Architect, Site Manager", stored.comments.Last().action.to);
        }

        [Fact]
        public void NewViewpointScreenshotBecomesTheStoredThumbnail()
        {
            IssueDetails issue = Issue("Stair headroom too low");
            string oldThumbnail = issue.thumbnail;
            // The bytes are arbitrary; the test only needs them to come back unchanged.
            byte[] png = { 137, 80, 78, 71, 1, 2, 3 };
            issue.viewpoint.screenshot = Convert.ToBase64String(png);
            TicketComment comment = null;

            issue.UpdateTicketProperty(stateManager, model, "viewpoint", (object)issue.viewpoint, c => comment = c);

            Assert.Equal("viewpoint", comment.action.property);
            string thumbnail = Issue("Stair headroom too low").thumbnail;
            Assert.NotEqual(oldThumbnail, thumbnail);
            Stream stream = SeedServer.Fetch<Stream>(cb => controller.GetBinaryStream(thumbnail, cb));
            // ReadBytes(16) returns fewer bytes when the stream ends first, so a match with all 7
            // bytes also shows nothing extra was stored.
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
            // A null section targets a top-level field such as the title.
            ticket.UpdateTicketProperty("title", "Cracked slab edge, level 2", null, stateManager, model);

            CustomTicket stored = SeedServer.Fetch<CustomTicket>(cb => controller.GetCustomTicket(model, ticket._id, cb));
            Assert.Equal("Cracked slab edge, level 2", stored.title);
            // The page sent the string "False", but a boolean comes back: the value was converted
            // to the template's type, and "properties" means the ticket's own property map.
            Assert.Equal(false, stored.properties["Safety critical"]);
            // Any other section name is stored under modules with that name.
            Assert.Equal(true, stored.modules["Inspection"]["Checked"]);
            Assert.Equal(new List<double> { 1, 2.5, 3 }, stored.GetPropertyValue<List<double>>("Location", "Inspection"));
        }

        /// <summary>
        /// The custom-ticket property pages: a module value that only a template default filled is
        /// cleared and then set, and a date cleared elsewhere leaves the picker on reload.
        /// </summary>
        [Fact]
        public void PropertyPagesClearADefaultedModuleValueAndFollowADateClearedElsewhere()
        {
            CustomTicket handrail = Ticket("Handrail missing");
            var inspector = new TextPropertyViewModel(new TemplateProperty { name = "Inspector", type = "text", @default = "Site team" }, "Inspection", handrail, stateManager, model);
            // Clearing first means the value that only the template default supplied is really set
            // to empty before "jsmith" is written.
            inspector.Value = "";
            inspector.Value = "jsmith";
            Assert.Equal("jsmith", Ticket("Handrail missing").GetPropertyValue<string>("Inspector", "Inspection"));

            CustomTicket slab = Ticket("Cracked slab edge");
            var dueDate = new DatePropertyViewModel(new TemplateProperty { name = "Due Date", type = "date" }, "properties", slab, stateManager, model);
            dueDate.OnTicketDetailsReady();
            Assert.NotNull(dueDate.Value);
            // Clears the date directly through the controller, outside the view model, like an
            // edit made from another client.
            controller.UpdateCustomTicket(model, slab._id, "{\"properties\":{\"Due Date\":null}}", (t, ex) => Assert.Null(ex));
            // Copies the reloaded details into the ticket the view model holds; the next
            // OnTicketDetailsReady must then reset Value to null.
            slab.SetDetails(Ticket("Cracked slab edge"));
            dueDate.OnTicketDetailsReady();
            Assert.Null(dueDate.Value);
        }
    }
}
