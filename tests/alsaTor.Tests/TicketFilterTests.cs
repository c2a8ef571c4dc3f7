/*
 * Checks the custom-ticket list filters on in-memory tickets, without any server. One template has
 * no config, and the other declares statuses typed open, done and void. Whether a status counts as
 * completed therefore depends on the ticket's template. The manager's constructor callback serves
 * as a change counter, and TicketSatisfiesFilters combines the status filter with the template
 * filters.
 */
using System.Collections.Generic;
using System.Linq;
using PluginResources.helpers.customTicketFilter;
using PluginResources.helpers.ticketFilter;
using PluginResources.viewModels.helpers;
using PluginResources.viewModels.customTickets;
using repoInterface.dataTypes.customTickets;
using Xunit;

namespace alsaTor.Tests
{
    /// <summary>
    /// The custom-ticket list filters: a status filter that splits completed from open tickets,
    /// and one filter per template, OR-ed together.
    /// </summary>
    public class TicketFilterTests
    {
        /// <summary>
        /// With no config, this template falls back to default status handling.
        /// </summary>
        private static readonly CustomTicketTemplate plain = new CustomTicketTemplate { _id = "plain", name = "Plain" };
        private static readonly CustomTicketTemplate custom = new CustomTicketTemplate
        {
            _id = "custom",
            name = "Custom",
            config = new TemplateConfig
            {
                status = new StatusConfig
                {
                    values = new List<TemplateStatusValue>
                    {
                        new TemplateStatusValue { name = "Open", type = "open" },
                        new TemplateStatusValue { name = "Done", type = "done" },
                        new TemplateStatusValue { name = "Dropped", type = "void" }
                    }
                }
            }
        };

        private static CustomTicketViewModel Ticket(CustomTicketTemplate template, string status)
        {
            var ticket = new CustomTicket { type = template._id };
            // A null status leaves Status unset, so completion must come from somewhere else, such
            // as a module value.
            if (status != null) ticket.properties["Status"] = status;
            return new CustomTicketViewModel(ticket, template);
        }

        [Fact]
        public void StatusFilterShowsOpenTicketsUntilActivatedThenOnlyCompletedOnes()
        {
            var closed = Ticket(plain, "Closed");
            var open = Ticket(plain, "Open");
            var done = Ticket(custom, "Done");
            var dropped = Ticket(custom, "Dropped");
            // "Closed" is not among the custom template's statuses, so here it counts as open,
            // unlike the same status on the plain template.
            var closedInCustom = Ticket(custom, "Closed");
            var treated = Ticket(plain, null);
            // With no status at all, this safetibase treatment value alone makes the ticket count
            // as completed.
            treated.ticket.modules["safetibase"] = new Dictionary<string, object> { { "Treatment Status", "Agreed (Fully)" } };
            var all = new[] { closed, open, done, dropped, closedInCustom, treated };
            var manager = new TicketFilterManagerViewModel(() => { });

            Assert.Equal(new[] { open, closedInCustom }, all.Where(manager.TicketSatisfiesFilters));
            // At the start the manager holds exactly one filter, the status filter; Single throws
            // otherwise.
            manager.Filters.Single().IsActive = true;
            Assert.Equal(new[] { closed, done, dropped, treated }, all.Where(manager.TicketSatisfiesFilters));
        }

        [Fact]
        public void TemplateFiltersCountOpenTicketsAndAnyActiveOneLetsItsTicketsThrough()
        {
            var plainOpen = Ticket(plain, "Open");
            var plainClosed = Ticket(plain, "Closed");
            var customOpen = Ticket(custom, "Open");
            var all = new[] { plainOpen, plainClosed, customOpen };
            int changes = 0;
            var manager = new TicketFilterManagerViewModel(() => changes++);

            // The unused template has no tickets, so it gets no filter.
            manager.UpdateFilters(all, new[] { plain, custom, new CustomTicketTemplate { _id = "unused", name = "Unused" } });

            // Each count covers only open tickets, so plain shows 1 despite having two tickets;
            // labels are upper-cased and come out CUSTOM first even though plain was passed first.
            Assert.Equal(new[] { "CUSTOM (1)", "PLAIN (1)" }, manager.TemplateFilters.Select(f => f.Label));
            // Running the command activates the filter and fires the change callback once.
            manager.TemplateFilters.First(f => f.templateId == "plain").ChangeStatusCommand.Execute(null);
            Assert.Equal(1, changes);
            // The inactive status filter still hides plainClosed, and customOpen is excluded
            // because its template filter is off.
            Assert.Equal(new[] { plainOpen }, all.Where(manager.TicketSatisfiesFilters));
            manager.TemplateFilters.First(f => f.templateId == "custom").IsActive = true;
            // Active template filters are OR-ed, so both templates' open tickets pass.
            Assert.Equal(new[] { plainOpen, customOpen }, all.Where(manager.TicketSatisfiesFilters));
        }

        /// <summary>
        /// A suggested chip highlights the typed text in its content, and shows whole without it.
        /// </summary>
        [Fact]
        public void ASuggestedChipHighlightsTheTypedTextAndShowsWholeWithoutIt()
        {
            // The chip's text is "Created By: Ann".
            var chip = new FilterChip(FilterProperty.CreatedBy, "Ann");

            // The match ignores case: "by" finds "By" and splits the text around it.
            chip.HighlightContent("by");
            Assert.Equal(new[] { "Created ", "By", ": Ann" }, new[] { chip.HighlightPrefix, chip.Highlight, chip.HighlightPostfix });
            chip.HighlightContent("Bob");
            // With no match, prefix and highlight are empty and the whole text sits in the
            // postfix.
            Assert.Equal(new[] { "", "", "Created By: Ann" }, new[] { chip.HighlightPrefix, chip.Highlight, chip.HighlightPostfix });
        }
    }
}
