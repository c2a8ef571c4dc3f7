/*
 * Runs the custom-tickets plugin as a set of pages: login, model selection, a ticket list and
 * ticket details. The constructor builds a StateManager and hands it this class's private
 * navigation methods as callbacks. The StateManager calls them back to open a blank or existing
 * ticket, report a newly created ticket, or return to the list. Each callback looks up a page by
 * PageType, casts it to its concrete view model, passes data in, and then shows it.
 */
using PluginResources.dataStructures;
using PluginResources.viewModels.customTickets;
using repoInterface;
using repoInterface.RepoController;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PluginResources.viewModels
{
    public class CustomTicketsApplicationViewModel : PluginViewModelBase
    {
        public CustomTicketsApplicationViewModel(IProgramInteractionManager rim, HostSoftware host, string hostVersion, string pluginVersion)
        {
            // The callbacks are positional, so their order in this call decides which method
            // handles which event. Every page built in InitialisePageViews takes stateManager in
            // its constructor, so it must be assigned before those pages are created.
            stateManager = new StateManager(host, hostVersion, PluginType.CUSTOM_TICKETS, pluginVersion, rim, ViewModelSelect, CreateNewTicket, NewTicketCreated, TicketListView, TicketDetailsView);
            Initialize();
        }

        protected override void InitialisePageViews()
        {
            pageViewModels = new Dictionary<PageType, IModelView>
            {
                { PageType.LOGIN, new LoginViewModel(stateManager) },
                { PageType.MODEL_SELECT, new ModelSelectViewModel(stateManager, true) },
                { PageType.TICKETS, new customTickets.CustomTicketsListViewModel(stateManager) },
                { PageType.TICKET_DETAILS, new customTickets.CustomTicketDetailsViewModel(stateManager) },
            };
        }

        /// <summary>
        /// The template comes from additionalData through an "as" cast, so any other type arrives
        /// as a null template. The ticket is null because the details page is being prepared for a
        /// ticket that doesn't exist yet.
        /// </summary>
        private void CreateNewTicket(Namespace ns, object additionalData)
        {
            (GetPage(PageType.TICKET_DETAILS) as customTickets.CustomTicketDetailsViewModel).SetTicket(ns, null, additionalData as repoInterface.dataTypes.customTickets.CustomTicketTemplate);
            SwitchToPage(PageType.TICKET_DETAILS);
        }

        private void NewTicketCreated(Namespace ns, ITicketModel newTicket)
        {
            (GetPage(PageType.TICKETS) as customTickets.CustomTicketsListViewModel).NewTicketCreated(newTicket as repoInterface.dataTypes.customTickets.CustomTicket);
        }

        private void TicketListView(Namespace nameSpace)
        {
            // Switching first makes CurrentPageViewModel the list page, which the cast below
            // relies on.
            SwitchToPage(PageType.TICKETS);

            var ticketsListVM = CurrentPageViewModel as customTickets.CustomTicketsListViewModel;

            // A namespace means loading a fresh list for it. Null means coming back to the current
            // list, which is refreshed while keeping the selection by position.
            if (nameSpace != null)
            {
                ticketsListVM.SetData(nameSpace);
            }
            else
            {
                // If the selected ticket isn't in the displayed list, IndexOf gives -1.
                var selectedTicketIndex = ticketsListVM.DisplayedTicketList.IndexOf(ticketsListVM.SelectedTicket);

                ticketsListVM.UpdateScreen();

                // Selection is restored by position, not by identity: index 3 picks whatever sits
                // at position 3 after the refresh. If the list now has only 2 items, or the index
                // was -1, ElementAtOrDefault gives null and nothing is selected.
                ticketsListVM.SelectedTicket = ticketsListVM.DisplayedTicketList.ElementAtOrDefault(selectedTicketIndex);
            }
        }

        private void TicketDetailsView(Namespace ns, ITicketViewModel selectedTicket)
        {
            var ticketDetailsVM = GetPage(PageType.TICKET_DETAILS) as customTickets.CustomTicketDetailsViewModel;

            // The details page is given the wrapped ticket and template, not the list's view model
            // itself.
            var selectedCustomTicketViewModel = selectedTicket as customTickets.CustomTicketViewModel;

            // set ticket detail state
            ticketDetailsVM.SetTicket(ns, selectedCustomTicketViewModel.ticket, selectedCustomTicketViewModel.template);

            SwitchToPage(PageType.TICKET_DETAILS);
        }
    }
}
