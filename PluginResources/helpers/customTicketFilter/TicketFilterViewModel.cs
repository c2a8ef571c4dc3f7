/*
 * Base for toggleable ticket filters. IsActive raises change notification only when its value
 * actually changes. The lazily created command flips IsActive and then runs activeChanged, so the
 * owner must assign that callback before the command executes.
 */
using System.Windows.Input;
using PluginResources.viewModels.customTickets;

namespace PluginResources.helpers.customTicketFilter
{
    abstract class TicketFilterViewModel : ViewModelBase
    {

        private bool isActive;
        internal System.Action activeChanged;
        private ICommand changeStatusCommand;

        public abstract string Label { get; }
        internal abstract bool TicketSatisfiesFilter(CustomTicketViewModel ticketVm);

        public bool IsActive
        {
            get => isActive;
            set
            {
                if (isActive != value)
                {
                    isActive = value;
                    OnPropertyChanged("IsActive");
                }
            }
        }
        public ICommand ChangeStatusCommand
        {
            get
            {
                return changeStatusCommand ?? (changeStatusCommand = new RelayCommand(x =>
                {
                    IsActive = !IsActive;
                    // Runs after the flip, so the callback sees the new state.
                    activeChanged();
                }));
            }
        }
    }
}
