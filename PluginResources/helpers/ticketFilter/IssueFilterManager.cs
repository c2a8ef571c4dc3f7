/*
 * Issue filter set: incoming tickets are cast to Issue, so any other ticket type throws. Each
 * supported property maps to a filter reading the matching Issue field. Assignee uses the filter
 * that lets "Unassigned" match an empty value, and the date bounds compare creation time in Unix
 * milliseconds.
 */
using System;
using PluginResources.dataStructures;
using repo = repoInterface;

namespace PluginResources.helpers.ticketFilter
{
    internal class IssueFilterManager : TicketFilterManagerBase<Issue>, ITicketFilterManager
    {
        public bool TicketSatisfiesFilters(Ticket ticket)
        {
            Issue issue = (Issue)ticket;
            return base.TicketSatisfiesFilters(issue);
        }

        protected override void AddNewFilter(FilterProperty property, string value)
        {
            PropertyFilterBase<Issue> filter = null;
            switch (property)
            {
                case FilterProperty.None:
                    filter = new StringFilter<Issue>(value);
                    break;
                case FilterProperty.Status:
                    filter = new PropertyFilter<Issue>((x => x.Status), value);
                    break;
                case FilterProperty.Priority:
                    filter = new PropertyFilter<Issue>((x => x.Priority), value);
                    break;
                case FilterProperty.Type:
                    filter = new PropertyFilter<Issue>((x => x.Type), value);
                    break;
                case FilterProperty.CreatedBy:
                    filter = new PropertyFilter<Issue>((x => x.OwnerRole), value);
                    break;
                case FilterProperty.AssignedTo:
                    filter = new UnassignablePropertyFilter<Issue>((x => x.Assigned), value);
                    break;
                case FilterProperty.DateFrom:
                    filter = new DateFilter<Issue>((ticket, date) => ticket.Created >= date, value);
                    break;
                case FilterProperty.DateTo:
                    // Adds one day minus one millisecond (86,399,999 ms) to the parsed date, so a
                    // value parsed to the start of a day includes tickets created up to that day's
                    // final millisecond.
                    filter = new DateFilter<Issue>((ticket, date) => ticket.Created <= date + (long)TimeSpan.FromHours(24).TotalMilliseconds - 1, value);
                    break;
            }
            // Properties with no case here create no filter, so updates for them have no effect.
            if (filter != null)
            {
                filters.Add(property, filter);
            }
        }
    }
}
