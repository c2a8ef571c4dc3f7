/*
 * Shared base for properties chosen from a list, bound through StringValue, which reads the stored
 * value as text and, on change, stores it, sends it and notifies. GetListPropertyItems turns a
 * template's list setting into options: two named presets are built from the namespace, and any
 * other setting is parsed as a JSON array of strings.
 */
using PluginResources.helpers;
using PluginResources.resources;
using repoInterface;
using repoInterface.dataTypes.customTickets;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace PluginResources.viewModels.customTickets.properties
{
    public abstract class SelectionPropertyViewModel : PropertyViewModel
    {
        protected readonly dataStructures.Namespace nameSpace;
        private ICommand clearValueCommand;

        internal SelectionPropertyViewModel(
            TemplateProperty property,
            string moduleName,
            CustomTicket ticket,
            dataStructures.StateManager stateManager,
            dataStructures.Namespace nameSpace) : base(property, moduleName, ticket, stateManager, nameSpace.Model)
        {
            this.nameSpace = nameSpace;
        }

        public virtual string StringValue
        {
            get => GetTicketValue()?.ToString();
            set
            {
                // Setting the same text does nothing; for example, clearing a value that is
                // already null sends no update.
                if (value != StringValue)
                {
                    UpdateTicketValue(value);
                    SendUpdateRequest(value);
                    OnPropertyChanged(nameof(StringValue));
                    OnPropertyChanged(nameof(HasValue));
                }
            }
        }
        
        public virtual ICommand ClearValueCommand => clearValueCommand ?? (clearValueCommand = new RelayCommand(x => StringValue = null));
        
        protected List<string> GetListPropertyItems(object json)
        {
            var dropdown = json?.ToString();
            List<string> list;

            switch (dropdown)
            {
                case "jobsAndUsers":
                    // Team user names come first, followed by job ids, in one list.
                    list = nameSpace.TeamspaceUsers.Select(u => u.user)
                        .Concat(nameSpace.Jobs.Select(j => j._id)).ToList();
                    break;
                case "riskCategories":
                    // Returns the namespace's own list rather than a copy.
                    list = nameSpace.RiskCategories;
                    break;
                default:
                    list = JSONHelper.DeserializeJson<List<string>>(dropdown);
                    // A setting that parses to null shows an error and yields an empty list, so
                    // callers always get a list.
                    if(list == null)
                    {
                        Utility.ShowError(Constants.CustomTickets.PresetLists.GetListNotSupportedError(this.Name));
                        list = new List<string>();
                    } 
                    break;
            }

            return list;
        }

        public override void DeserializeValue()
        {
            OnPropertyChanged(nameof(StringValue));
        }
    }
}
