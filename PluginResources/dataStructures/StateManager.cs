using System;
using PluginResources.helpers;
using repoInterface;
using repoInterface.RepoController;

namespace PluginResources.dataStructures
{
	/// <summary>
	/// What every page of one plug-in shares: the server client, the host, the settings stored
	/// under the host's plug-in name, and the shell's navigation callbacks (null where a shell has
	/// no such page).
	/// </summary>
	internal class StateManager
	{
		internal StateManager(HostSoftware host, string hostVersion, PluginType pluginType, string pluginVersion,
			IProgramInteractionManager interactionManager, Action<bool> goToModelSelect = null,
			Action<Namespace, object> goToNewTicket = null, Action<Namespace, ITicketModel> newTicketCreated = null,
			Action<Namespace> goToTicketsList = null, Action<Namespace, ITicketViewModel> goToTicketDetails = null)
		{
			Host = host;
			PluginType = pluginType;
			PluginVersion = pluginVersion;
			InteractionManager = interactionManager;
			Controller = new RepoController();
			SettingsManager = new SettingsManager(Utility.GetPluginName(host));
			GoToModelSelect = goToModelSelect;
			GoToNewTicket = goToNewTicket;
			NewTicketCreated = newTicketCreated;
			GoToTicketsList = goToTicketsList;
			GoToTicketDetails = goToTicketDetails;
		}

		internal RepoController Controller { get; }
		internal IProgramInteractionManager InteractionManager { get; }
		internal SettingsManager SettingsManager { get; }
		internal HostSoftware Host { get; }
		internal PluginType PluginType { get; }
		internal string PluginVersion { get; }

		/// <summary>
		/// true refreshes the model list first.
		/// </summary>
		internal Action<bool> GoToModelSelect { get; }
		/// <summary>
		/// The extra data is the template of a new custom ticket.
		/// </summary>
		internal Action<Namespace, object> GoToNewTicket { get; }
		internal Action<Namespace, ITicketModel> NewTicketCreated { get; }
		/// <summary>
		/// A namespace loads its list; null goes back to the current list.
		/// </summary>
		internal Action<Namespace> GoToTicketsList { get; }
		internal Action<Namespace, ITicketViewModel> GoToTicketDetails { get; }
	}
}
