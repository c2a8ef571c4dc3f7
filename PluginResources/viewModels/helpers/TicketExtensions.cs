/*
 * Builds a JSON body for a single ticket property change and sends it to the server through the
 * state manager's controller. The four ITicketDetails overloads differ only in how the value is
 * serialised. They all share DoUpdateTicketProperty, which blocks the calling thread until the
 * server replies, stores the returned assigned roles and passes the returned comment to the
 * caller. The CustomTicket overload nests the value by data section and returns without waiting.
 */
using PluginResources.dataStructures;
using repoInterface;
using repoInterface.dataTypes.customTickets;
using System.Collections.Generic;
using System.Threading;

namespace PluginResources.viewModels.helpers
{
	/// <summary>
	/// Sends property changes of tickets and custom tickets to the server.
	/// </summary>
	internal static class TicketExtensions
	{
		/// <summary>
		/// Object values go through the general serializer, while the typed overloads below use
		/// CreatePropertyJSON.
		/// </summary>
		internal static void UpdateTicketProperty(this ITicketDetails ticketDetails, StateManager stateManager, Model model, string name, object value, System.Action<TicketComment> addComment)
		{
			string json = JSONHelper.SerializeJson(new Dictionary<string, object> { { name, value } }, false);
			DoUpdateTicketProperty(ticketDetails, stateManager, model, name, json, addComment);
		}

		internal static void UpdateTicketProperty(this ITicketDetails ticketDetails, StateManager stateManager, Model model, string name, string value, System.Action<TicketComment> addComment)
		{
			string json = JSONHelper.CreatePropertyJSON(name, value);
			DoUpdateTicketProperty(ticketDetails, stateManager, model, name, json, addComment);
		}

		internal static void UpdateTicketProperty(this ITicketDetails ticketDetails, StateManager stateManager, Model model, string name, long value, System.Action<TicketComment> addComment)
		{
			string json = JSONHelper.CreatePropertyJSON(name, value);
			DoUpdateTicketProperty(ticketDetails, stateManager, model, name, json, addComment);
		}

		internal static void UpdateTicketProperty(this ITicketDetails ticketDetails, StateManager stateManager, Model model, string name, List<string> value, System.Action<TicketComment> addComment)
		{
			string json = JSONHelper.CreatePropertyJSON(name, value);
			DoUpdateTicketProperty(ticketDetails, stateManager, model, name, json, addComment);
		}

		private static void DoUpdateTicketProperty(ITicketDetails ticketDetails, StateManager stateManager, Model model, string propName, string json, System.Action<TicketComment> addComment)
		{
			// Stays null when the request fails, so addComment then receives null.
			TicketComment newComment = null;

			// Lock up NW until we're done (because web requests are asynchronous)
			using (var waitLock = new ManualResetEventSlim(false))
			{
				stateManager.Controller.ChangeTicketProperties(model, ticketDetails, stateManager.PluginType, json,
					delegate (repoInterface.TicketComment comment, List<string> assigned, repoInterface.RepoWebClientException ex)
					{
						if (ex != null)
						{
							Utility.ShowError("Failed to change " + propName, "Risk Update Failed", ex);
						}
						else
						{
							ticketDetails.assigned_roles = assigned;
							newComment = comment;
						}
						// Signalled on both success and failure; without it the Wait below would
						// never return.
						waitLock.Set();
					}
					);
				// Wait has no timeout, so the caller stays blocked for as long as the callback
				// takes to arrive.
				waitLock.Wait();
			}

			// Runs on the calling thread after the wait, with the comment either set or left null.
			addComment(newComment);
		}

        internal static void UpdateTicketProperty(this CustomTicket customTicket, string propName, object propValue, string dataSection, StateManager stateManager, Model model)
        {
            string json;
            // With no section, the name/value pair is sent as is; with "properties" it is wrapped
            // once under that key; any other section wraps it first under the section name and
            // then under "modules".
            if (string.IsNullOrWhiteSpace(dataSection))
            {
                json = JSONHelper.CreatePropertyJSON(propName, propValue);
            }
            else if(dataSection == "properties")
			{
                string inner = JSONHelper.CreatePropertyJSON(propName, propValue);
                json = JSONHelper.CreatePropertyJSON("properties", inner);
            }
            else
            {
                string inner = JSONHelper.CreatePropertyJSON(propName, propValue);
                string second = JSONHelper.CreatePropertyJSON(dataSection, inner);
                json = JSONHelper.CreatePropertyJSON("modules", second);
            }
            // The request is addressed by _id, so the detail view calls this only for tickets that
            // already have one. Nothing waits for the reply, and on success the local ticket is
            // left unchanged; only failures are shown.
            stateManager.Controller.UpdateCustomTicket(model, customTicket._id, json, delegate (CustomTicket addedTicket, repoInterface.RepoWebClientException ex)
            {
                if (ex != null)
                {
                    Utility.ShowError("Failed to update ticket", "Server Error", ex);
                }
            });
        }
    }
}
