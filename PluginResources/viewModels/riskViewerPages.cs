/*
 * Two application view models, one for risks and one for issues, built the same way. Each creates
 * a StateManager for its plugin type and passes it navigation callbacks, which pages call to open
 * the new-ticket form, add a just-created ticket, show the list or open a ticket's details.
 * InitialisePageViews registers five pages that share that StateManager. The callbacks reach these
 * pages by PageType and cast them to the concrete view model registered there. The two classes
 * differ in their ticket types and detail tabs: only risks have a treatment tab.
 */
using PluginResources.dataStructures;
using System.Collections.Generic;
using System.Linq;
using PluginResources.viewModels.tabs;
using repoInterface;

using ctrl = repoInterface.RepoController;


namespace PluginResources.viewModels
{
    public class RiskViewerApplicationViewModel : PluginViewModelBase
    {
        public RiskViewerApplicationViewModel(IProgramInteractionManager rim, ctrl.HostSoftware host, string hostVersion, string pluginVersion) : base()
        {
            // Passes ViewModelSelect from the base class along with this class's four risk
            // navigation callbacks.
            stateManager = new StateManager(host, hostVersion, ctrl.PluginType.RISKS, pluginVersion, rim, ViewModelSelect, CreateNewRisk, NewRiskCreated, RiskListView, RiskSelected);
            Initialize();
        }

        /// <summary>
        /// The ticket is loaded into the shared details page before switching, so the page shows it
        /// as soon as it appears.
        /// </summary>
        private void RiskSelected(Namespace ns, ITicketViewModel risk)
        {
            (GetPage(PageType.TICKET_DETAILS) as TicketDetailsViewModel).SetTicket(ns, risk as Ticket);
            SwitchToPage(PageType.TICKET_DETAILS);
        }

        /// <summary>
        /// Wraps the entered details in a Risk with the namespace's jobs and the logged-in user's
        /// name, adds it to the list page, then opens it as if it had been selected.
        /// </summary>
        private void NewRiskCreated(Namespace ns, ITicketModel riskDetails)
        {
            RisksListViewModel risksList = GetPage(PageType.TICKETS) as RisksListViewModel;
            Risk newRisk = new Risk(riskDetails as RiskDetails, ns.Jobs, stateManager.Controller.GetUsername());
            risksList.AddTicket(newRisk);
            RiskSelected(ns, newRisk);
        }

        /// <summary>
        /// A non-null namespace loads that namespace's list; null refreshes the current one.
        /// </summary>
        private void RiskListView(Namespace nameSpace)
        {
            SwitchToPage(PageType.TICKETS);
            RisksListViewModel risksList = CurrentPageViewModel as RisksListViewModel;
            if (nameSpace != null)
            {
                risksList.SetNamespace(nameSpace);
            } else
            {
                // Re-selects by position: IndexOf gives -1 when nothing matches, and
                // ElementAtOrDefault returns null for -1 or an index past the refreshed list, so
                // index 3 in a list that shrank to two items clears the selection.
                int selectedTicketIndex = risksList.TicketsList.IndexOf(risksList.CurrentlySelected);
                risksList.UpdateDisplayedTickets();
                risksList.CurrentlySelected = risksList.TicketsList.ElementAtOrDefault(selectedTicketIndex);
            }
        }

        /// <summary>
        /// additionalData is not used; the namespace is set on the new-risk page after switching,
        /// so the form is bound to it.
        /// </summary>
        private void CreateNewRisk(Namespace ns, object additionalData = null)
        {
            SwitchToPage(PageType.NEW_TICKET);
            (CurrentPageViewModel as NewRiskViewModel).SetNamespace(ns);
        }

         /// <summary>
         /// The risk details page gets three tabs: properties, treatment and resources.
         /// </summary>
         protected override void InitialisePageViews()
        {
            pageViewModels = new Dictionary<PageType, IModelView>
            {
                { PageType.LOGIN, new LoginViewModel(stateManager) },
                { PageType.MODEL_SELECT, new ModelSelectViewModel(stateManager, true) },
                { PageType.TICKETS, new RisksListViewModel(stateManager) },
                { PageType.TICKET_DETAILS, new TicketDetailsViewModel(stateManager,
                    new RiskPropertiesViewModel(stateManager),
                    new RiskTreatmentViewModel(stateManager),
                    new ResourcesViewModel(stateManager)) },
                { PageType.NEW_TICKET, new NewRiskViewModel(stateManager)}
            };
        }
    }
    public class IssueViewerApplicationViewModel : PluginViewModelBase
    {
        public IssueViewerApplicationViewModel(IProgramInteractionManager rim, ctrl.HostSoftware host, string hostVersion, string pluginVersion) : base()
        {
            // Same wiring as the risk viewer, with the issue handlers.
            stateManager = new StateManager(host, hostVersion, ctrl.PluginType.ISSUES, pluginVersion, rim, ViewModelSelect, CreateNewIssue, NewIssueCreated, IssueListView, IssueSelected);
            Initialize();
        }

        protected override void InitialisePageViews()
        {
            // The issue details page gets two tabs: properties and resources.
            pageViewModels = new Dictionary<PageType, IModelView>
            {
                { PageType.LOGIN, new LoginViewModel(stateManager) },
                { PageType.MODEL_SELECT, new ModelSelectViewModel(stateManager, true) },
                { PageType.TICKETS, new IssuesListViewModel(stateManager) },
                { PageType.TICKET_DETAILS, new TicketDetailsViewModel(stateManager,
                    new IssuePropertiesViewModel(stateManager),
                    new ResourcesViewModel(stateManager)) },
                { PageType.NEW_TICKET, new NewIssueViewModel(stateManager)}
            };
        }
        /// <summary>
        /// The namespace is set on the new-issue page after switching to it.
        /// </summary>
        private void CreateNewIssue(Namespace ns, object additionalData = null)
        {
            SwitchToPage(PageType.NEW_TICKET);
            (CurrentPageViewModel as NewIssueViewModel).SetNamespace(ns);
        }

        /// <summary>
        /// Builds an Issue from the entered details, the namespace's jobs and the current user,
        /// adds it to the list page and opens it.
        /// </summary>
        private void NewIssueCreated(Namespace ns, ITicketModel issueDetails)
        {
            IssuesListViewModel issuesList = GetPage(PageType.TICKETS) as IssuesListViewModel;
            Issue newIssue = new Issue(issueDetails as IssueDetails, ns.Jobs, stateManager.Controller.GetUsername());
            issuesList.AddTicket(newIssue);
            IssueSelected(ns, newIssue);
        }

        /// <summary>
        /// Same as RiskListView: a namespace loads its list, while null refreshes and restores the
        /// selection by index.
        /// </summary>
        private void IssueListView(Namespace nameSpace)
        {
            SwitchToPage(PageType.TICKETS);
            IssuesListViewModel issuesList = CurrentPageViewModel as IssuesListViewModel;
            if (nameSpace != null)
            {
                issuesList.SetNamespace(nameSpace);
            }
            else
            {
                int selectedTicketIndex = issuesList.TicketsList.IndexOf(issuesList.CurrentlySelected);
                issuesList.UpdateDisplayedTickets();
                issuesList.CurrentlySelected = issuesList.TicketsList.ElementAtOrDefault(selectedTicketIndex);
            }
        }

        /// <summary>
        /// The details page is filled before it is shown.
        /// </summary>
        private void IssueSelected(Namespace ns, ITicketViewModel selectedIssue)
        {
            (GetPage(PageType.TICKET_DETAILS) as TicketDetailsViewModel).SetTicket(ns, selectedIssue as Ticket);
            SwitchToPage(PageType.TICKET_DETAILS);
        }
    }
}
