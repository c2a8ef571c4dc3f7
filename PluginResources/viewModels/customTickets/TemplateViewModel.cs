/*
 * Wraps a custom ticket template for data binding, exposing its id and name and the pin-colour
 * conditional property that the template reports as its default.
 */
using PluginResources.dataStructures;
using PluginResources.helpers;
using System;
using System.Windows.Controls;
using repoInterface.dataTypes.customTickets;

namespace PluginResources.viewModels.customTickets
{
    public class TemplateViewModel : ViewModelBase
    {
        
        internal readonly CustomTicketTemplate template;

        /// <summary>
        /// Initializes a new instance of <see cref="TemplateViewModel"/>.
        /// </summary>
        public TemplateViewModel(CustomTicketTemplate template)
        {
            this.template = template;
            OnPropertyChanged(nameof(Name));
        }

        public string Id => template._id;

        public string Name => template.name;

        /// <summary>
        /// Computed on each read, so it reflects the template's current state, but no change
        /// notification is raised for it.
        /// </summary>
        public Tuple<string, string> PinColorConditionalProperty => template.GetDefaultPinConditionalProperty();
    }
}
