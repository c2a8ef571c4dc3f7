using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using PluginResources.dataStructures;
using repoInterface;
using repoInterface.RepoController;
using Xunit;

namespace alsaTor.Tests
{
    /// <summary>
    /// A copy of the seed store, logged in as the README's user, and the "Architecture" model of
    /// acme_construction. Test classes that use it share the "repoInterface store" collection,
    /// as REPOINTERFACE_STORE is one for the whole process.
    /// </summary>
    internal static class SeedServer
    {
        internal static RepoController Connect(out Model model)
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

            var controller = new RepoController();
            Model architecture = null;
            controller.Connect("https://www.alsator.io", "demo", "demo1234", ex => Assert.Null(ex));
            controller.GetProjectList("acme_construction", (projects, ex) =>
                controller.GetContainerList("acme_construction", projects[0]._id, (models, ex2) => architecture = models.First(m => m.name == "Architecture")));
            model = architecture;
            return controller;
        }

        /// <summary>
        /// A StateManager with only the given parts: its constructor reads the plug-in name
        /// through Utility, which needs WPF.
        /// </summary>
        internal static StateManager StateManager(RepoController controller, IProgramInteractionManager interactionManager = null)
        {
            FailUtilityLoadOnce();
            var stateManager = (StateManager)FormatterServices.GetUninitializedObject(typeof(StateManager));
            void Set(string property, object value) =>
                typeof(StateManager).GetField($"<{property}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(stateManager, value);
            Set("Controller", controller);
            Set("InteractionManager", interactionManager);
            Set("PluginType", PluginType.ISSUES);
            return stateManager;
        }

        internal static T Fetch<T>(Action<Action<T, RepoWebClientException>> call)
        {
            T result = default(T);
            call((r, ex) => { Assert.Null(ex); result = r; });
            return result;
        }

        /// <summary>
        /// Utility needs WPF. Once Mono has failed to load it, it compiles the methods that name it
        /// only on paths the tests don't take (in a lambda, as a method naming Utility fails to
        /// compile when an earlier test has already failed to load it).
        /// </summary>
        internal static void FailUtilityLoadOnce()
        {
            try { new Action(() => System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(PluginResources.Utility).TypeHandle))(); } catch (TypeLoadException) { }
        }
    }
}
