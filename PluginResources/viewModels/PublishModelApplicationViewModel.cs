/*
 * Runs the publish-model plugin with login, model selection and an export page. Its StateManager
 * gets only the model-select and upload callbacks; the ticket-related slots are null.
 */
using System.Collections.Generic;
using PluginResources.dataStructures;
using repoInterface;
using repoInterface.RepoController;

namespace PluginResources.viewModels
{
    public class PublishModelApplicationViewModel : PluginViewModelBase
    {
        public PublishModelApplicationViewModel(IProgramInteractionManager rim, HostSoftware host, string hostVersion, string pluginVersion)
        {
            // UploadFile takes the positional slot that the custom-tickets plugin fills with its
            // ticket-list callback.
            stateManager = new StateManager(host, hostVersion, PluginType.PUBLISH_MODEL, pluginVersion, rim, ViewModelSelect, null, null, UploadFile, null);
            Initialize();
        }

        protected override void InitialisePageViews()
        {
            pageViewModels = new Dictionary<PageType, IModelView>
            {
                { PageType.LOGIN, new LoginViewModel(stateManager) },
                { PageType.MODEL_SELECT, new ModelSelectViewModel(stateManager, false) },
                { PageType.EXPORT_FILE, new ModelUploadViewModel(stateManager) },
            };
        }

        private void UploadFile(Namespace nameSpace)
        {
            // Switching first makes CurrentPageViewModel the export page, which the cast on the
            // next line depends on.
            SwitchToPage(PageType.EXPORT_FILE);
            (CurrentPageViewModel as ModelUploadViewModel).Init(nameSpace.Model);
        }
    }
}
