/*
 * Binds a ticket property to a check box: any stored value other than a true bool reads as false,
 * and each write stores the bool on the ticket and passes its text form ("True" or "False") to
 * SendUpdateRequest.
 */
using repoInterface;
using repoInterface.dataTypes.customTickets;

namespace PluginResources.viewModels.customTickets.properties
{
    public class BooleanPropertyViewModel : PropertyViewModel
    {
        internal BooleanPropertyViewModel(
            TemplateProperty property,
            string moduleName,
            CustomTicket ticket,
            dataStructures.StateManager stateManager,
            Model model) : base(property, moduleName, ticket, stateManager, model)
        {
        }

        public bool Value
        {
            get => GetTicketValue() is bool b && b;
            set
            {
                UpdateTicketValue(value);
                SendUpdateRequest(value.ToString());
                OnPropertyChanged(nameof(Value));
            }
        }

        /// <summary>
        /// The value is always read live from the ticket, so a change notification is all that is
        /// needed to refresh the binding.
        /// </summary>
        public override void DeserializeValue()
        {
            OnPropertyChanged(nameof(Value));
        }
    }
}
