/*
 * Backs a date picker for a ticket property stored as an epoch number. Value holds only the picker
 * state; changes are committed when the popup closes or the date is cleared, and they are
 * converted to an epoch and sent only when the result differs from the stored number.
 */
using PluginResources.helpers;
using repoInterface;
using repoInterface.dataTypes.customTickets;
using System;
using System.Windows.Input;

namespace PluginResources.viewModels.customTickets.properties
{
    public class DatePropertyViewModel : PropertyViewModel
    {
        private DateTime? value;
        private ICommand popupClosedCommand;
        private ICommand clearDateCommand;

        internal DatePropertyViewModel(
            TemplateProperty property,
            string moduleName,
            CustomTicket ticket,
            dataStructures.StateManager stateManager,
            Model model) : base(property, moduleName, ticket, stateManager, model)
        {
        }

        public DateTime? Value
        {
            get => value;
            set
            {
                if (this.value != value)
                {
                    this.value = value;
                    OnPropertyChanged(nameof(Value));
                }
            }
        }

        /// <summary>
        /// A stored zero means no date, the same rule DeserializeValue applies.
        /// </summary>
        public override bool HasValue => GetTicketValue() is long l && l != 0;

        public ICommand PopupClosedCommand => popupClosedCommand ?? (popupClosedCommand = new RelayCommand(newValue => UpdateValue()));

        public ICommand ClearDateCommand => clearDateCommand ?? (clearDateCommand = new RelayCommand(x =>
        {
            Value = null;
            UpdateValue();
        }));

        private void UpdateValue()
        {
            // A cleared picker commits null instead of an epoch.
            long? epochDate = Value.HasValue ? DateTimeHelper.GetEpochFromDateTime(Value.Value) : null;

            // A stored value that is not a long reads as null here; for example, clearing a date
            // that is already null sends nothing.
            if ((GetTicketValue() as long?) != epochDate)
            {
                UpdateTicketValue(epochDate);
                SendUpdateRequest(epochDate);
                OnPropertyChanged(nameof(HasValue));
            }
        }

        public override void DeserializeValue()
        {
            // Dates that are zero or missing clear the picker.
            if (GetTicketValue() is long l && l != 0L)
            {
                Value = DateTimeHelper.GetDateTimeFromEpoch(l);
            }
            else
            {
                Value = null;
            }
            OnPropertyChanged(nameof(HasValue));
        }
    }
}
