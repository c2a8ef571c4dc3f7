/*
 * Keeps the ticket filters shown in the UI: one status filter, created first and kept by
 * ClearFilters, then one filter per ticket template sorted by template name. Every filter gets the
 * same callback, which it runs when its command toggles it. A ticket passes when it satisfies the
 * status filter and, if any template filters are active, at least one of them. Template labels
 * count that template's tickets that pass the status filter.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using repoInterface.dataTypes.customTickets;
using PluginResources.viewModels.customTickets;

namespace PluginResources.helpers.customTicketFilter
{
    class TicketFilterManagerViewModel
    {
        private readonly TicketStatusFilterViewModel statusFilter;
        private readonly Action activeFiltersChanged;

        internal TicketFilterManagerViewModel(Action activeFiltersChanged)
        {
            this.activeFiltersChanged = activeFiltersChanged;
            Filters = new ObservableCollection<TicketFilterViewModel>();
            AddFilter(statusFilter = new TicketStatusFilterViewModel());
        }

        public ObservableCollection<TicketFilterViewModel> Filters { get; }
        public IEnumerable<TicketTemplateFilterViewModel> TemplateFilters => Filters.OfType<TicketTemplateFilterViewModel>( );

        internal void AddTemplateFilter(string templateName, string templateId, int count)
        {
            AddFilter(new TicketTemplateFilterViewModel(templateName, templateId, count));
        }

        private void AddFilter(TicketFilterViewModel filter)
        {
            filter.activeChanged = activeFiltersChanged;
            Filters.Add(filter);
        }

        /// <summary>
        /// ClearFilters first resets the status filter to inactive, so the counts here are of
        /// incomplete tickets only. Templates with no tickets get no filter. For example, a
        /// template with 3 tickets, 1 of them complete, gets a filter labelled with 2, and one
        /// whose tickets are all complete gets 0.
        /// </summary>
        internal void UpdateFilters(IEnumerable<CustomTicketViewModel> tickets, IEnumerable<CustomTicketTemplate> templates)
        {
            ClearFilters();
            foreach (CustomTicketTemplate template in templates.OrderBy(t => t.name))
            {
                IEnumerable<CustomTicketViewModel> templateTicketsList = tickets.Where(t => t.template._id == template._id);
                if (templateTicketsList.Any())
                {
                    int count = templateTicketsList.Where(t => TicketSatisfiesStatusFilter(t)).Count();
                    AddTemplateFilter(template.name, template._id, count);
                }
            }
        }

        internal void UpdateFilterLabels(IEnumerable<CustomTicketViewModel> tickets)
        {
            foreach (TicketTemplateFilterViewModel filter in TemplateFilters)
            {
                int count = tickets.Where(t => TicketSatisfiesStatusFilter(t))
                    .Where(t => t.template._id == filter.templateId).Count();
                filter.UpdateCount(count);
            }
        }

        internal void ClearFilters()
        {
            statusFilter.IsActive = false;
            // TemplateFilters is a lazy view over Filters, so it is copied to an array first;
            // otherwise the collection would change while it is being enumerated.
            foreach (TicketTemplateFilterViewModel filter in TemplateFilters.ToArray())
            {
                Filters.Remove(filter);
            }
        }

        internal bool TicketSatisfiesStatusFilter(CustomTicketViewModel ticketVm)
        {
            return statusFilter.TicketSatisfiesFilter(ticketVm);
        }

        internal bool TicketSatisfiesFilters(CustomTicketViewModel ticketVm)
        {
            IEnumerable<TicketTemplateFilterViewModel> activeTemplateFilters = TemplateFilters.Where(f => f.IsActive);
            bool satisfiesTemplateFilter = !activeTemplateFilters.Any() || activeTemplateFilters.Any(f => f.TicketSatisfiesFilter(ticketVm));
            return TicketSatisfiesStatusFilter(ticketVm) && satisfiesTemplateFilter ;
        }
    }
}
