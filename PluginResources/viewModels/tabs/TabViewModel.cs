/*
 * The base for ticket tabs: it holds the tab name, the shared state manager, the ticket and
 * namespace last passed to SetState, and the parent details view model.
 */
using PluginResources.dataStructures;
using PluginResources.helpers;

namespace PluginResources.viewModels.tabs
{
    abstract class TabViewModel : ViewModelBase
    {
        protected readonly StateManager stateManager;
        protected Ticket ticket;
        protected Namespace Namespace;

        public string Name { get; }

        public TicketDetailsViewModel Parent { get; set; }

        /// <summary>
        /// This form leaves stateManager null.
        /// </summary>
        protected TabViewModel(string name)
        {
            this.Name = name;
        }

        protected TabViewModel(string name, StateManager stateManager)
        {
            this.Name = name;
            this.stateManager = stateManager;
        }

        /// <summary>
        /// Overrides call this first, so ticket and Namespace are set before they refresh.
        /// </summary>
        internal virtual void SetState(Ticket ticket, Namespace nameSpace)
        {
            this.ticket = ticket;
            this.Namespace = nameSpace;
        }
    }
}
