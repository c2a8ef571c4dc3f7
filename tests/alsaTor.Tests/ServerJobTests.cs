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
        private readonly RepoController controller = new RepoController();
        private readonly StateManager stateManager;
        private Model model;

        public ServerJobTests()
        {
            string seed = Path.GetDirectoryName(new Uri(typeof(RepoController).Assembly.CodeBase).LocalPath);
            string dir = Path.Combine(Path.GetTempPath(), "alsaTor-store-" + Guid.NewGuid());
            foreach (string file in Directory.GetFiles(seed, "*", SearchOption.AllDirectories).Where(f => f.Contains("server.")))
            {
                string copy = Path.Combine(dir, file.Substring(seed.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            Environment.SetEnvironmentVariable("REPOINTERFACE_STORE", Path.Combine(dir, "server.json"));

            controller.Connect("https://www.alsator.io", "demo", "demo1234", ex => Assert.Null(ex));
            controller.GetProjectList("acme_construction", (projects, ex) =>
                controller.GetContainerList("acme_construction", projects[0]._id, (models, ex2) => model = models.First(m => m.name == "Architecture")));

            // StateManager's constructor reads the plug-in name through Utility, which needs WPF.
            // Mono fails to load Utility once; after that it compiles the callbacks that name it
            // only on their error path.
            try { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(PluginResources.Utility).TypeHandle); } catch (TypeLoadException) { }
            stateManager = (StateManager)FormatterServices.GetUninitializedObject(typeof(StateManager));
            Set("Controller", controller);
            Set("PluginType", PluginType.ISSUES);
        }

        private void Set(string property, object value) =>
            typeof(StateManager).GetField($"<{property}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(stateManager, value);

        private T Fetch<T>(Action<Action<T, RepoWebClientException>> call)
        {
            T result = default(T);
            call((r, ex) => { Assert.Null(ex); result = r; });
            return result;
        }

        private IssueDetails Issue(string name) =>
            Fetch<List<IssueDetails>>(cb => controller.GetIssuesList(model, cb)).First(i => i.name == name);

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
            Stream stream = Fetch<Stream>(cb => controller.GetBinaryStream(thumbnail, cb));
            Assert.Equal(png, new BinaryReader(stream).ReadBytes(16));
        }

        [Fact]
        public void CustomTicketValuesReachTheirSectionInTheTemplatesTypes()
        {
            CustomTicket ticket = Fetch<IEnumerable<CustomTicket>>(cb => controller.GetCustomTicketsInModel(model, new string[0], "Created at", true, cb))
                .First(t => t.title == "Cracked slab edge");

            // As the boolean and coords property pages send them: bool.ToString() and JSON text.
            ticket.UpdateTicketProperty("Safety critical", false.ToString(), "properties", stateManager, model);
            ticket.UpdateTicketProperty("Checked", true.ToString(), "Inspection", stateManager, model);
            ticket.UpdateTicketProperty("Location", JSONHelper.SerializeJson(new List<double> { 1, 2.5, 3 }), "Inspection", stateManager, model);
            ticket.UpdateTicketProperty("title", "Cracked slab edge, level 2", null, stateManager, model);

            CustomTicket stored = Fetch<CustomTicket>(cb => controller.GetCustomTicket(model, ticket._id, cb));
            Assert.Equal("Cracked slab edge, level 2", stored.title);
            Assert.Equal(false, stored.properties["Safety critical"]);
            Assert.Equal(true, stored.modules["Inspection"]["Checked"]);
            Assert.Equal(new List<double> { 1, 2.5, 3 }, stored.GetPropertyValue<List<double>>("Location", "Inspection"));
        }
    }
}
