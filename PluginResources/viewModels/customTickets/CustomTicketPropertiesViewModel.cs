using PluginResources.dataStructures;
using PluginResources.helpers;
using PluginResources.viewModels.customTickets.properties;
using System.Collections.Generic;
using System.Windows.Controls;
using repoInterface;
using repoInterface.dataTypes.customTickets;

namespace PluginResources.viewModels.customTickets
{
	/// <summary>
	/// "Fake" Module used to displayed general properties that aren't part of a real module.
	/// </summary>
	public class CustomTicketPropertiesViewModel : DataSectionViewModel
	{
		#region Constructor
		/// <summary>
		/// Initializes a new instance of <see cref="CustomTicketPropertiesViewModel"/>.
		/// </summary>
		internal CustomTicketPropertiesViewModel(Namespace nameSpace, StateManager stateManager, CustomTicket ticket, List<TemplateProperty> templateProperties) 
			: base(nameSpace, stateManager, ticket)
		{
			// This section starts expanded, unlike the module sections.
			Icon = Utility.GetResource<Viewbox>("List");
			IsExpanded = true;
			Name = StringHelper.CapitalizeFirstLetter("properties");
			SetProperties(templateProperties);
		}
		#endregion

		#region Set Properties
		/// <summary>
		/// Populates the properties list of this view model with view models instantiated
		/// from the template properties.
		/// </summary>
		private void SetProperties(List<TemplateProperty> templateProperties)
		{
			foreach (TemplateProperty templateProperty in templateProperties)
			{
				// Hide auto-generated properties when creating a new ticket.
				if (!(IsReadonlyProperty(templateProperty.name) && IsNewTicket))
				{
					PropertyViewModel propertyViewModel =
					InstantiateProperty(templateProperty, "properties");
					if (propertyViewModel != null)
					{
						Properties.Add(propertyViewModel);
					}
				}
			}
		}
		#endregion

		protected bool IsReadonlyProperty(string propertyName)
		{
			// The match is exact and case-sensitive on the template property name.
			return propertyName == "Created at" || propertyName == "Updated at" || propertyName == "Owner";
		}
	}
}
