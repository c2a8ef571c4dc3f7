/*
 * Single-line text property whose value is read straight from the ticket as a string. Blank input
 * is stored as no value.
 */
using repoInterface;
using repoInterface.dataTypes.customTickets;

namespace PluginResources.viewModels.customTickets.properties
{
    public class TextPropertyViewModel : PropertyViewModel
    {
        // ----------------------------------------------------------------------------------------------------------------

        internal TextPropertyViewModel(TemplateProperty property, string moduleName, CustomTicket ticket, dataStructures.StateManager stateManager, Model model) : base(property, moduleName, ticket, stateManager, model)
        { }

        // ----------------------------------------------------------------------------------------------------------------

        public string Value
        {
            // A stored value that is not a string reads as null.
            get
            { return GetTicketValue() as string; }
            set
            {
                // Input such as "   " becomes null, so it unsets the value and counts as empty for
                // the required check.
                var stringValue = string.IsNullOrWhiteSpace(value) ? null : value;

                if (ValidateUpdate(stringValue))
                {
                    UpdateTicketValue(stringValue);
                    SendUpdateRequest(stringValue);
                    OnPropertyChanged(nameof(Value));
                }
            }
        }

        // ----------------------------------------------------------------------------------------------------------------

        public override void DeserializeValue()
        {
            // Value reads from the ticket on each get, so raising its change refreshes the
            // display.
            OnPropertyChanged(nameof(Value));
        }
    }
}
