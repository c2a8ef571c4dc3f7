/*
 * Multi-line text property that keeps TextPropertyViewModel's value handling, where blank input
 * becomes null and is sent as is. Its DeserializeValue override only refreshes the display.
 */
using repoInterface;
using repoInterface.dataTypes.customTickets;

namespace PluginResources.viewModels.customTickets.properties
{
    // --------------------------------------------------------------------------------------------------------------------

    public class LongTextPropertyViewModel : TextPropertyViewModel
    {
        // ----------------------------------------------------------------------------------------------------------------

        internal LongTextPropertyViewModel(TemplateProperty property, string moduleName, CustomTicket ticket, dataStructures.StateManager stateManager, Model model) : base(property, moduleName, ticket, stateManager, model)
        { }

        // ----------------------------------------------------------------------------------------------------------------

        public override void DeserializeValue()
        {
            // Value reads straight from the ticket on every get, so raising its change is all that
            // is needed to show newly loaded data.
            OnPropertyChanged(nameof(Value));
        }

        // ----------------------------------------------------------------------------------------------------------------
    }

    // --------------------------------------------------------------------------------------------------------------------
}
