/*
 * Numeric property whose value is read back by parsing the ticket value's text, so any stored
 * object that prints as a number works. Edits are validated, stored as a double and sent as text.
 */
using PluginResources.helpers;
using repoInterface;
using repoInterface.dataTypes.customTickets;

namespace PluginResources.viewModels.customTickets.properties
{
    // --------------------------------------------------------------------------------------------------------------------

    public class NumberPropertyViewModel : PropertyViewModel
    {
        // ----------------------------------------------------------------------------------------------------------------

        internal NumberPropertyViewModel(TemplateProperty property, string moduleName, CustomTicket ticket, dataStructures.StateManager stateManager, Model model) : base(property, moduleName, ticket, stateManager, model)
        { }

        // ----------------------------------------------------------------------------------------------------------------

        public double? Value
        {
            get
            {
                // Parsing uses the current culture. Example: "3.5" gives 3.5, while null or "abc"
                // gives null, which shows as an empty field.
                if (!double.TryParse(GetTicketValue()?.ToString(), out double result))
                    return null;
                return result;
            }
            set
            {
                // Null is rejected only when the property is required and the ticket is already
                // saved; an empty field leaves the value unchanged.
                if (ValidateUpdate(value))
                {
                    UpdateTicketValue(value);
                    // The server receives the number as text, or null to clear it.
                    SendUpdateRequest(value?.ToString());
                    OnPropertyChanged(nameof(Value));
                }
            }
        }

        // ----------------------------------------------------------------------------------------------------------------

        public override void DeserializeValue()
        {
            OnPropertyChanged(nameof(Value));
        }

        // ----------------------------------------------------------------------------------------------------------------
    }

    // --------------------------------------------------------------------------------------------------------------------
}
