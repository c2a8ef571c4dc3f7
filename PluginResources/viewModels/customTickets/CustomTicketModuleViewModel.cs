using PluginResources.dataStructures;
using PluginResources.helpers;
using PluginResources.viewModels.customTickets.properties;
using System;
using System.Windows.Controls;
using repoInterface;
using repoInterface.dataTypes.customTickets;

namespace PluginResources.viewModels.customTickets
{
	/// <summary>
	/// A model of a <see cref="TemplateModule"/> and its widgets 
	/// </summary>
	public class CustomTicketModuleViewModel : DataSectionViewModel
    {
		#region Data
		/// <summary>
		/// The module on which this view model is based.
		/// </summary>
		private readonly TemplateModule module;
		#endregion

		#region Constructor
		/// <summary>
		/// Initializes a new instance of <see cref="CustomTicketModuleViewModel"/>.
		/// </summary>
		internal CustomTicketModuleViewModel(Namespace nameSpace, StateManager stateManager, CustomTicket ticket, TemplateModule module) : base(nameSpace, stateManager, ticket)
		{
			this.module = module;
			// The capitalized type is used for display, but the raw type or name is used for icon
			// lookup and property paths.
			Name = GetModuleName(true);
			Icon = GetIconViewbox();
			SetProperties();
		}
		#endregion

		#region Set Properties
		/// <summary>
		/// Populates the properties list of this view model with view models instantiated
		/// from the template properties of this ticket's template module.
		/// </summary>
		private void SetProperties()
		{
			string moduleName = GetModuleName();
			foreach (TemplateProperty templateProperty in module.properties)
			{
				PropertyViewModel propertyViewModel = InstantiateProperty(templateProperty, moduleName);
				if (propertyViewModel != null)
				{
					Properties.Add(propertyViewModel);
				}
			}
		}
		#endregion

		#region Data Extrapolation
		/// <summary>
		/// Gets the name of this module. Uses the module type, optionally capitalized, and if it doesn't exist, the module name.
		/// </summary>
		private string GetModuleName(bool capitalizeFirstLetter = false)
		{
			// The module type is preferred, and the name is used only when the type is null or
			// whitespace.
			if (!String.IsNullOrWhiteSpace(module.type))
			{
				return capitalizeFirstLetter ? StringHelper.CapitalizeFirstLetter(module.type) : module.type;
			}
			return module.name;
		}


		/// <summary>
		/// Gets the <see cref="Viewbox"/> resource containing the icon that is mapped to this module.
		/// </summary>
		private Viewbox GetIconViewbox()
		{
			// Any module without an entry in the icon map falls back to the "Circle" icon.
			if (!PluginResources.resources.Constants.CustomTickets.PresetModules.ModulesToIcons.TryGetValue(GetModuleName(), out string iconName))
			{
				iconName = "Circle";
			}
			return Utility.GetResource<Viewbox>(iconName);
		}
		#endregion
	}
}
