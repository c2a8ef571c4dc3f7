/*
 * Builds the single-page export application: the constructor creates a StateManager for an export
 * plugin around the supplied interaction manager, then calls Initialize, for which the overrides
 * below supply the page table and the starting page.
 */
using PluginResources.dataStructures;
using PluginResources.viewModels.tabs;
using repoInterface;
using System.Collections.Generic;

using ctrl = repoInterface.RepoController;

namespace PluginResources.viewModels{
    public class FileExporterApplicationViewModel : PluginViewModelBase
    {
        public FileExporterApplicationViewModel(IProgramInteractionManager rim, ctrl.HostSoftware host, string hostVersion, string pluginVersion) : base()
        {
            stateManager = new StateManager(host, hostVersion, ctrl.PluginType.EXPORT, pluginVersion, rim);
            Initialize();
        }

        protected override void InitialisePageViews()
        {
            // ExportFileViewModel is the only page, so it alone shares this StateManager.
            pageViewModels = new Dictionary<PageType, IModelView>
            {
                { PageType.EXPORT_FILE, new ExportFileViewModel(stateManager) }
            };
        }

        protected override void SetStartingPage()
        {
            SwitchToPage(PageType.EXPORT_FILE);
        }
    }
}
