/*
 * Filter for one ticket template that matches tickets whose type equals the template id; its label
 * is the name and count in upper case, e.g. "Bugs" with 4 gives "BUGS (4)".
 */
using PluginResources.viewModels.customTickets;

namespace PluginResources.helpers.customTicketFilter
{
    class TicketTemplateFilterViewModel : TicketFilterViewModel
    {
        private readonly string templateName;
        internal readonly string templateId;
        private int count;

        internal TicketTemplateFilterViewModel(string templateName, string templateId, int count)
        {
            this.templateName = templateName;
            this.templateId = templateId;
            this.count = count;
        }

        public override string Label => $"{templateName} ({count})".ToUpper();

        /// <summary>
        /// Label is computed, so its change notification is raised by hand after the count changes.
        /// </summary>
        internal void UpdateCount(int newCount)
        {
            count = newCount;
            OnPropertyChanged("Label"); // update UI
        }

        internal override bool TicketSatisfiesFilter(CustomTicketViewModel ticketVm)
        {
            return ticketVm.ticket.type == templateId;
        }
    }
}
