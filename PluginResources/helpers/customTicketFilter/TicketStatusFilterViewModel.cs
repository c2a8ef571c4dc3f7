/*
 * Splits tickets by completion: while active only complete tickets pass, and while inactive only
 * incomplete ones pass, so no state lets every ticket through.
 */
using PluginResources.viewModels.customTickets;

namespace PluginResources.helpers.customTicketFilter
{
    class TicketStatusFilterViewModel : TicketFilterViewModel
    {
        public override string Label => "COMPLETED";

        internal override bool TicketSatisfiesFilter(CustomTicketViewModel ticketVm)
        {
            bool isComplete = ticketVm.IsComplete();
            if (IsActive)
            {
                return isComplete;
            }
            return !isComplete;
        }
    }
}
