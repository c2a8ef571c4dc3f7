using PluginResources.dataStructures;
using PluginResources.helpers;
using PluginResources.viewModels.helpers;
using PluginResources.viewModels.customTickets;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using PluginResources.helpers.notifications;
using repoInterface;
using repoInterface.dataTypes.customTickets;
using static PluginResources.viewModels.helpers.TicketExtensions;

namespace PluginResources.viewModels.customTickets
{
	internal class CustomTicketDetailsViewModel : ViewModelBase, IModelView
    {
		#region Data
		/// <summary>
		/// Associated state manager.
		/// </summary>
		private readonly StateManager stateManager;

		/// <summary>
		/// Command to go back to the tickets list. <see cref="DisplayBackButton"/> and <see cref="Back"/>.
		/// </summary>
		private RelayCommand returnToTicketsListCommand;

		/// <summary>
		/// Command to update ticket details.
		/// </summary>
		private RelayCommand saveTicketCommand;

		/// <summary>
		/// the currently loaded model.
		/// </summary>
		private Namespace nameSpace;

		/// <summary>
		/// the currently loaded ticket.
		/// </summary>
		private CustomTicket ticket;

		/// <summary>
		/// The current, selected template
		/// </summary>
		private CustomTicketTemplate template;

		private bool canSave;

		#endregion

		#region Constructor

		public CustomTicketDetailsViewModel(StateManager stateManager)
        {
            this.stateManager = stateManager;

			DataSections = new ObservableCollection<DataSectionViewModel>();
			CanSave = true;
        }
		#endregion

		#region Properties and Bindings
		/// <summary>
		/// Needs both the template and the ticket set through SetTicket. Reading it before that
		/// call fails.
		/// </summary>
		public string Title => IsNewTicket
			? "New " + template.name + " ticket"
			: ticket.GetTemplateCodeAndNumber(template.code);

		public string TicketTitle
		{
			get => ticket.title;
			set
			{
				if (ValidateTitle(value))
				{
					ticket.title = value;
					OnPropertyChanged(nameof(TicketTitle));
					if (!IsNewTicket)
					{
						// Only saved tickets push the change at once. New tickets keep the title
						// locally until SaveTicket posts the whole ticket.
						ticket.UpdateTicketProperty("title", value, null, stateManager, nameSpace.Model);
						NotificationManager.Instance.ShowMessage("Ticket updated");
					}
				}
			}
		}

		/// <summary>
		///	Used to give references of properties to the CustomTicketDetailsView, so it knows which templates to edit
		/// </summary>
		public CustomTicketPropertiesViewModel Properties { get; set; }

		public ObservableCollection<DataSectionViewModel> DataSections { get; }

		public bool CanEditAndCreateTicket => nameSpace?.Model?.CanCreateTicket() ?? false;

		public bool IsNewTicket => string.IsNullOrWhiteSpace(ticket._id);

		/// <summary>
		/// Whether or not the save and cancel buttons are enabled
		/// </summary>
		public bool CanSave
		{
			get => (canSave);
			set
			{
				if (value != canSave)
				{
					canSave = value;
					OnPropertyChanged(nameof(CanSave));
				}
			}
		}

		public int Number => ticket.number;

		public bool DisplayBackButton => true;

		public bool CanLogOut => true;

		public ICommand Back
		{
			get
			{
				return returnToTicketsListCommand ?? (returnToTicketsListCommand = new RelayCommand(
						x =>
						{
							stateManager.GoToTicketsList(null);
							ticket.ClearListeners();
						}
					));
			}
		}

		public ICommand SaveTicketCommand
		{
			get
			{
				return saveTicketCommand ?? (saveTicketCommand = new RelayCommand(
						x =>
						{
							SaveTicket();
						}
					));
			}
		}

		public Brush BackgroundColor
		{
			get { return Utility.GetResource<SolidColorBrush>("TertiaryLightest"); }
		}

		#endregion

		#region Methods
		/// <summary>
		/// Displays the provided ticket
		/// </summary>
		internal void SetTicket(Namespace ns, CustomTicket ticket, CustomTicketTemplate template)
		{
			// Clears pins left over from the previous ticket before the sections are built for
			// this one.
			stateManager.InteractionManager.RemoveAllPins(() => { });

			nameSpace = ns;
			// With no ticket given, a new unsaved ticket is created from the template. An empty
			// _id is what makes IsNewTicket true.
			this.ticket = ticket ?? new CustomTicket()
			{
				type = template._id
			};
			this.template = template;
			OnPropertyChanged(nameof(TicketTitle));
			OnPropertyChanged(nameof(IsNewTicket));
			OnPropertyChanged(nameof(CanEditAndCreateTicket));
			// Sections must be built before FetchDetails or the default values run, because both
			// of those work through DataSections.
			SetDataSections();
			if (!IsNewTicket)
			{
				FetchDetails();
			}
			else
			{
				foreach (DataSectionViewModel viewModel in DataSections)
				{
					viewModel.SetDefaultValues();
				}
			}
		}

		private bool ValidateTitle(string title)
		{
			if (string.IsNullOrWhiteSpace(title))
			{
				Utility.ShowError(PluginResources.resources.Constants.CustomTickets.GetRequiredPropertyError("properties", "Title"), "Validation Error", null);
				return false;
			}

			return true;
		}

		private void SetDataSections()
		{
			DataSections.Clear();

			DataSections.Add(Properties = new CustomTicketPropertiesViewModel(nameSpace, stateManager, ticket, template.properties));

			foreach (TemplateModule module in template.modules)
			{
				DataSections.Add(new CustomTicketModuleViewModel(nameSpace, stateManager, ticket, module));
			}
		}

		private void SaveTicket()
		{
			// The callback completes the ticket posted, even if another one is shown by then.
			CustomTicket ticket = this.ticket;
			// Stops at the first invalid section, so only that section shows its error.
			if (!ValidateTitle(TicketTitle) || !DataSections.All(s => s.Validate()))
			{
				return;
			}

			// Turned off while the post is in flight to stop duplicate submissions. It is restored
			// on both success and failure.
			CanSave = false;

			stateManager.Controller.PostNewCustomTicket(nameSpace.Model, ticket, delegate (CustomTicket addedTicket, repoInterface.RepoWebClientException ex)
			{
				if (ex != null)
				{
					Utility.ShowError("Failed to create new ticket", "Server Error", ex);
				}
				else
				{
					// Storing the id makes the ticket no longer new. Details are fetched again, if
					// it is still shown, so that server-filled fields appear.
					ticket._id = addedTicket._id;
					if (ticket == this.ticket) FetchDetails();
					stateManager.NewTicketCreated(nameSpace, ticket);
				}
				// The callback can arrive off the UI thread, so the UI state is changed through
				// BeginInvoke.
				BeginInvoke(() => {
					CanSave = true;
					OnPropertyChanged(nameof(IsNewTicket));
				});
			});
		}

		private void FetchDetails()
		{
			// The callback fills the ticket asked for, even if another one is shown by then.
			CustomTicket ticket = this.ticket;
			stateManager.Controller.GetCustomTicket(nameSpace.Model, ticket._id, delegate (CustomTicket updatedTicket, repoInterface.RepoWebClientException ex)
			{
				if (ex != null)
				{
					Utility.ShowError("Failed to fetch ticket details", "Server Error", ex);
				}
				else
				{
					// Ticket data and the section notifications are applied on the UI thread, in
					// one step.
					BeginInvoke(() => {
						ticket.SetDetails(updatedTicket);

						foreach (DataSectionViewModel viewModel in DataSections)
						{
							viewModel.OnTicketDetailsReady();
						}

						OnPropertyChanged(nameof(Title));
					});

				}
			});
		}
		#endregion
	}
}
