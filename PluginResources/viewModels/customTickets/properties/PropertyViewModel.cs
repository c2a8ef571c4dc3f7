/*
 * Base for the editors of one custom-ticket property. Each instance is tied to one template
 * property and one data section of a ticket, and reads and writes that property's entry in the
 * ticket's dictionaries. The section "properties" maps to ticket.properties; any other name is a
 * key in ticket.modules. Subclasses read through GetTicketValue, check edits with ValidateUpdate,
 * change the local ticket with UpdateTicketValue, and then call SendUpdateRequest.
 * DeserializeValue is each subclass's hook for turning the stored value into its display state,
 * and runs from OnTicketDetailsReady and SetDefaultValue.
 */
using PluginResources.dataStructures;
using PluginResources.exceptions;
using PluginResources.helpers;
using PluginResources.helpers.notifications;
using PluginResources.resources;
using PluginResources.viewModels.helpers;
using repoInterface;
using repoInterface.dataTypes.customTickets;
using System.Collections.Generic;

namespace PluginResources.viewModels.customTickets.properties
{
    // --------------------------------------------------------------------------------------------------------------------

    // Abstract base class for all property view models
    public abstract class PropertyViewModel : ViewModelBase
    {
        // ----------------------------------------------------------------------------------------------------------------

        protected TemplateProperty templateProperty;
        /// <summary>
        /// Either "properties" for the ticket's base fields or the name of a module section.
        /// </summary>
        protected string dataSectionName;
        protected CustomTicket ticket;
        protected Model model;

        internal StateManager stateManager;

        // ----------------------------------------------------------------------------------------------------------------

        internal PropertyViewModel(TemplateProperty templateProperty, string dataSectionName, CustomTicket ticket, StateManager stateManager, Model model)
        {
            this.templateProperty = templateProperty;
            this.dataSectionName = dataSectionName;
            this.ticket = ticket;
            this.stateManager = stateManager;
            this.model = model;

            OnPropertyChanged(nameof(Name));
            OnPropertyChanged(nameof(IsEnabled));
            OnPropertyChanged(nameof(IsRequired));
        }

        // ----------------------------------------------------------------------------------------------------------------

        public string Name => templateProperty.name;

        /// <summary>
        /// Example: an immutable property that has a value on a saved ticket is locked, while the
        /// same property on a new ticket stays editable. Read-only flags always lock it.
        /// </summary>
        public bool IsEnabled => !templateProperty.readOnly && !templateProperty.readOnlyOnUI
            && (!templateProperty.immutable || !HasValue || IsNewTicket);

        public bool IsRequired => templateProperty.required;

        /// <summary>
        /// A ticket whose id is missing or blank has not been saved yet.
        /// </summary>
        public bool IsNewTicket => string.IsNullOrWhiteSpace(ticket._id);

        protected bool IsBaseProperty => dataSectionName == "properties";

        // Extended by some derived classes
        public virtual bool HasValue => GetTicketValue() != null;

        // ----------------------------------------------------------------------------------------------------------------

        internal void OnTicketDetailsReady()
        {
            // Loading may change HasValue, which feeds IsEnabled, so IsEnabled is refreshed after
            // deserializing.
            DeserializeValue();
            OnPropertyChanged(nameof(IsEnabled));
        }

        public void SetDefaultValue()
        {
            // Only a template with a default writes anything, and it overwrites the current value.
            if (templateProperty.@default != null)
            {
                UpdateTicketValue(templateProperty.@default);
                DeserializeValue();
            }
        }

        protected object GetTicketValue()
        {
            object value = null;

            // A missing key, or a missing module dictionary, leaves value null.
            if (IsBaseProperty)
                ticket.properties.TryGetValue(Name, out value);
            else if (ticket.modules.TryGetValue(dataSectionName, out var moduleData))
                moduleData.TryGetValue(Name, out value);

            // Because of this fallback, an unset value reads as the template default, and HasValue
            // is true whenever a default exists.
            if (value == null)
                value = templateProperty.@default;

            return value;
        }

        /// <summary>
        /// Adds the key or overwrites it, creating the module dictionary when the section has none
        /// yet.
        /// </summary>
        private void SetTicketValue(object propValue)
        {
            if (IsBaseProperty)
            {
                if (ticket.properties.ContainsKey(Name))
                    ticket.properties[Name] = propValue;
                else
                    ticket.properties.Add(Name, propValue);
            }
            else
            {
                if (!ticket.modules.ContainsKey(dataSectionName))
                    ticket.modules.Add(dataSectionName, new Dictionary<string, object>());

                if (ticket.modules[dataSectionName].ContainsKey(Name))
                    ticket.modules[dataSectionName][Name] = propValue;
                else
                    ticket.modules[dataSectionName].Add(Name, propValue);
            }

            // A value being present can lock an immutable property, so IsEnabled is refreshed.
            OnPropertyChanged(nameof(IsEnabled));
        }

        private void UnsetTicketValue()
        {
            // HasValue is virtual, so a subclass's own rule decides whether there is anything to
            // remove.
            if (!HasValue) return;

            if (IsBaseProperty)
            {
                // A new ticket drops the key entirely, while a saved ticket keeps the key with a
                // null value.
                if (IsNewTicket)
                    ticket.properties.Remove(Name);
                else
                    ticket.properties[Name] = null;
            }
            else
            {
                // The module's dictionary is missing when the value was only the template default.
                if (!ticket.modules.ContainsKey(dataSectionName))
                    ticket.modules.Add(dataSectionName, new Dictionary<string, object>());

                if (IsNewTicket)
                    ticket.modules[dataSectionName].Remove(Name);
                else
                    ticket.modules[dataSectionName][Name] = null;
            }
        }

        protected void UpdateTicketValue(object propValue)
        {
            if (propValue != null)
                SetTicketValue(propValue);
            else
                UnsetTicketValue();

            // Raised for both setting and unsetting; the module name is null for base properties.
            ticket.TriggerTicketPropertyUpdated(Name, IsBaseProperty ? null : dataSectionName);
        }

        protected void SendUpdateRequest(object value)
        {
            // Unsaved tickets send nothing; their values stay in the local ticket only.
            if (!IsNewTicket)
            {
                ticket.UpdateTicketProperty(Name, value, dataSectionName, stateManager, model);
                NotificationManager.Instance.ShowMessage("Ticket updated");
            }
        }

        protected bool ValidateUpdate(object value)
        {
            // Example: clearing a required field on a saved ticket shows an error and returns
            // false, while the same on a new ticket is allowed.
            if (!IsNewTicket && value == null && IsRequired)
            {
                ShowRequiredError();
                return false;
            }
            return true;
        }

        internal void ShowRequiredError()
        {
            Utility.ShowError(Constants.CustomTickets.GetRequiredPropertyError(dataSectionName, Name), "Validation Error");
        }

        // ----------------------------------------------------------------------------------------------------------------

        // Abstract method implemented by all derived classes
        public abstract void DeserializeValue();

        // ----------------------------------------------------------------------------------------------------------------
    }

    // --------------------------------------------------------------------------------------------------------------------
}
