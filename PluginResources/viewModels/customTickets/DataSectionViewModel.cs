using PluginResources.dataStructures;
using PluginResources.helpers;
using PluginResources.viewModels.customTickets.properties;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using repoInterface;
using repoInterface.dataTypes.customTickets;

namespace PluginResources.viewModels.customTickets
{
	/// <summary>
	/// A common ViewModel for <see cref="CustomTicketModuleViewModel"/> and <see cref="CustomTicketPropertiesViewModel"/>.
	/// A "Data Section" is essentially a TemplateModule, and usually holds a number of <see cref="PropertyViewModel"/>.
	/// </summary>
	public abstract class DataSectionViewModel : ViewModelBase
	{
		#region Data
		/// <summary>
		/// The namespace of the model the ticket being viewed is in.
		/// </summary>
		internal Namespace nameSpace;

		/// <summary>
		/// The associated State Manager.
		/// </summary>
		internal StateManager stateManager;

		/// <summary>
		/// The ticket this model is based on.
		/// </summary>
		protected CustomTicket ticket;

		/// <summary>
		/// Whether this section is expanded.
		/// </summary>
		private bool isExpanded;
		#endregion

		#region Constructor
		/// <summary>
		///  Initializes a new instance of <see cref="DataSectionViewModel"/>.
		/// </summary>
		internal DataSectionViewModel(Namespace nameSpace, StateManager stateManager, CustomTicket ticket)
		{
			this.ticket = ticket;
			this.nameSpace = nameSpace;
			this.stateManager = stateManager;
			Properties = new ObservableCollection<PropertyViewModel>();
		}
		#endregion

		#region Properties
		public string Name { get; protected set; }

		public ObservableCollection<PropertyViewModel> Properties { get; }

		/// <summary>
		/// Reads the shared ticket, so the result changes once the parent stores the id that the
		/// server returns.
		/// </summary>
		internal bool IsNewTicket => string.IsNullOrWhiteSpace(ticket._id);

		/// <summary>
		/// The icon is a <see cref="Viewbox"/> that contains a Visual from the resources dictionary.
		/// If it's a module, it has it own unique icon, if it's the general properties module, the icon is a simple list.
		/// </summary>
		public Viewbox Icon { get; protected set; }

		/// <summary>
		/// If some properties are hidden or shown with the expendable section (like <see cref="CustomTicketPropertiesViewModel"/> by default)
		/// </summary>
		public bool IsExpanded {
			get => isExpanded;
			set {
				if(value != isExpanded)
				{
					isExpanded = value;
					OnPropertyChanged(nameof(IsExpanded));
				}
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Executed once the ticket details have been received.
		/// </summary>
		internal void OnTicketDetailsReady()
		{
			foreach (PropertyViewModel viewModel in Properties)
			{
				viewModel.OnTicketDetailsReady();
			}
		}

		internal void SetDefaultValues()
		{
			foreach (PropertyViewModel viewModel in Properties)
			{
				viewModel.SetDefaultValue();
			}
		}

		/// <summary>
		/// Validates every property in this section, returning false if anything fails validation.
		/// </summary>
		internal bool Validate()
		{
			// Returns false at the first required property without a value. Only that property
			// shows an error.
			foreach (PropertyViewModel viewModel in Properties)
			{
				if (viewModel.IsRequired && !viewModel.HasValue)
				{
					viewModel.ShowRequiredError();
					return false;
				}
			}

			return true;
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Uses <see cref="PropertyViewModel"/> to convert one of the template properties to a viewmodel that the UI can understand.
		/// </summary>
		protected PropertyViewModel InstantiateProperty(TemplateProperty templateProperty, string moduleName)
		{
			// An unknown property type returns null and is left out by the callers. The oneOf and
			// manyOf types receive the whole namespace, while the other types receive only the
			// model.
			switch (templateProperty.type)
			{
				case "text":
					return new TextPropertyViewModel(templateProperty, moduleName, ticket, stateManager, nameSpace.Model);
				case "longText":
					return new LongTextPropertyViewModel(templateProperty, moduleName, ticket, stateManager, nameSpace.Model);
				case "boolean":
					return new BooleanPropertyViewModel(templateProperty, moduleName, ticket, stateManager, nameSpace.Model);
				case "number":
					return new NumberPropertyViewModel(templateProperty, moduleName, ticket, stateManager, nameSpace.Model);
				case "date":
					return new DatePropertyViewModel(templateProperty, moduleName, ticket, stateManager, nameSpace.Model);
				case "image":
					return new ImagePropertyViewModel(templateProperty, moduleName, ticket, stateManager, nameSpace.Model);
				case "view":
					return new ViewPropertyViewModel(templateProperty, moduleName, ticket, stateManager, nameSpace.Model);
				case "coords":
					return new CoordsPropertyViewModel(templateProperty, moduleName, ticket, stateManager, nameSpace.Model);
				case "oneOf":
					return new OneOfPropertyViewModel(templateProperty, moduleName, ticket, stateManager, nameSpace);
				case "manyOf":
					return new ManyOfPropertyViewModel(templateProperty, moduleName, ticket, stateManager, nameSpace);
				default:
					return null;
			}
		}
		#endregion
	}
}
