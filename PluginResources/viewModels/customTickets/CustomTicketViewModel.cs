/*
 * Wraps one ticket together with the template it was made from, giving a title and a
 * code-and-number label for binding and deciding whether the ticket counts as finished. Completion
 * is judged first from the ticket's "Status" property against the template's completed states, and
 * only otherwise from a treatment status kept in a "safetibase" module.
 */
using repoInterface.dataTypes.customTickets;
using System.Collections.Generic;
using System.Linq;

namespace PluginResources.viewModels.customTickets
{
    public class CustomTicketViewModel : PluginResources.helpers.ViewModelBase, repoInterface.ITicketViewModel
    {
        internal CustomTicket ticket;
        internal CustomTicketTemplate template;

        public CustomTicketViewModel(CustomTicket ticket, CustomTicketTemplate template)
        {
            this.ticket = ticket;
            this.template = template;
            OnPropertyChanged(nameof(Title));
            OnPropertyChanged(nameof(TemplateCodeAndNumber));
        }

        public string Title => ticket?.title;

        /// <summary>
        /// Unlike Title, this reads ticket and template without null checks, so both must be set
        /// whenever the label is bound.
        /// </summary>
        public string TemplateCodeAndNumber => ticket.GetTemplateCodeAndNumber(template.code);

        internal bool IsComplete()
        {
            ticket.properties.TryGetValue("Status", out object status);
            List<string> completedStatus = new List<string>
            {
                "Closed",
                "Void"
            };

            // A template that defines its own status config replaces the "Closed"/"Void" defaults
            // entirely with its "done" and "void" entries; for example, values Resolved (done) and
            // Open leave only "Resolved" as complete.
            if (template.config.status != null)
            {
                completedStatus = template.config.status.values
                .Where(v => v.type == "done" || v.type == "void")
                .Select(v => v.name)
                .ToList();
            }

            if (status is string strStatus && completedStatus.Any(s => s == strStatus))
            {
                return true;
            }
            else if (ticket.modules.TryGetValue("safetibase", out Dictionary<string, object> safetibaseModuleProps))
            {
                // Reached only when Status is missing, not a string or not a completed state; a
                // treatment status of exactly "Agreed (Fully)" or "Void" then still marks the
                // ticket complete.
                safetibaseModuleProps.TryGetValue("Treatment Status", out object treatmentStatus);
                return treatmentStatus is string strTrtStatus && (strTrtStatus == "Agreed (Fully)" || strTrtStatus == "Void");
            }
            
            return false;
        }
    }
}
