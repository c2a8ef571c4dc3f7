/*
 * Multi-choice property: each allowed value becomes a checkable item, and the ticket stores the
 * selected names as a list. Clicks while the popup is open only change the items locally. When the
 * popup closes, the selection is compared with a snapshot taken when it opened. A changed
 * selection is then validated and sent as a JSON array, or reverted to the snapshot if validation
 * fails. Clearing and loading set the items directly without a popup.
 */
using PluginResources.helpers;
using repoInterface;
using repoInterface.dataTypes.customTickets;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace PluginResources.viewModels.customTickets.properties
{
    // --------------------------------------------------------------------------------------------------------------------

    public class ManyOfPropertyViewModel : SelectionPropertyViewModel
    {
        // ----------------------------------------------------------------------------------------------------------------

        private ICommand popupOpenedCommand;
        /// <summary>
        /// Snapshot of the selected items taken by PopupOpened and dropped by PopupClosed, so
        /// PopupClosed relies on PopupOpened having run first.
        /// </summary>
        private List<ManyOfPropetyItemViewModel> initialSelection;
        private ICommand popupClosedCommand;
        private ICommand selectedChangedCommand;
        private ICommand clearValueCommand;

        // ----------------------------------------------------------------------------------------------------------------

        internal ManyOfPropertyViewModel(TemplateProperty property, string moduleName, CustomTicket ticket, dataStructures.StateManager stateManager, dataStructures.Namespace nameSpace) : base(property, moduleName, ticket, stateManager, nameSpace)
        {
            var itemList = GetListPropertyItems(property.values);
            // One item per allowed value, all unselected until DeserializeValue applies the stored
            // names.
            Items = itemList.Select(i => new ManyOfPropetyItemViewModel(i)).ToList();
        }

        // ----------------------------------------------------------------------------------------------------------------

        public List<ManyOfPropetyItemViewModel> Items { get; }

        /// <summary>
        /// Names come in Items order, not click order, so the same choice always gives the same
        /// list.
        /// </summary>
        private List<string> SelectedNames => Items.Where(i => i.Selected).Select(i => i.Name).ToList();

        /// <summary>
        /// Example: with "A" and "C" checked, this gives "A, C"; with nothing checked, an empty
        /// string.
        /// </summary>
        public override string StringValue => string.Join(", ", SelectedNames);

        // ----------------------------------------------------------------------------------------------------------------

        public ICommand PopupOpenedCommand => popupOpenedCommand ?? (popupOpenedCommand = new RelayCommand(param =>
        {
            PopupOpened();
        }));

        protected void PopupOpened()
        {
            initialSelection = Items.Where(i => i.Selected).ToList();
        }

        public ICommand PopupClosedCommand => popupClosedCommand ?? (popupClosedCommand = new RelayCommand(param =>
        {
            PopupClosed();
        }));

        protected void PopupClosed()
        {
            // Both sequences are filtered from Items in the same order, so they compare equal
            // exactly when the same items are selected. For example, opening with {A} and then
            // checking and unchecking C sends nothing.
            if (!initialSelection.SequenceEqual(Items.Where(i => i.Selected)))
            {
                // An empty selection becomes null, so the value is unset, and a required property
                // on a saved ticket fails validation.
                var newValue = SelectedNames.Any() ? SelectedNames : null;
                if (ValidateUpdate(newValue))
                {
                    UpdateTicketValue(newValue);
                    // The server gets the names as JSON text, while the local ticket holds the
                    // list itself.
                    SendUpdateRequest(JSONHelper.SerializeJson(newValue));
                }
                else foreach (var item in Items)
                    {
                        // A rejected change puts every checkbox back to its state when the popup
                        // opened.
                        item.Selected = initialSelection.Contains(item);
                    }
                OnPropertyChanged(nameof(StringValue));
                OnPropertyChanged(nameof(HasValue));
            }
            initialSelection = null;
        }

        public ICommand SelectedChangedCommand => selectedChangedCommand ?? (selectedChangedCommand = new RelayCommand(p =>
        {
            if (p is ManyOfPropetyItemViewModel item)
            {
                // Only the item and the summary text change here; the ticket is written when the
                // popup closes.
                item.Selected = !item.Selected;
                OnPropertyChanged(nameof(StringValue));
            }
        }));

        /// <summary>
        /// Clearing unchecks everything and removes the value at once, outside the popup snapshot
        /// logic.
        /// </summary>
        public override ICommand ClearValueCommand => clearValueCommand ?? (clearValueCommand = new RelayCommand(x =>
        {
            foreach (var item in Items)
                item.Selected = false;
            UpdateTicketValue(null);
            SendUpdateRequest(null);
            OnPropertyChanged(nameof(StringValue));
            OnPropertyChanged(nameof(HasValue));
        }));

        // ----------------------------------------------------------------------------------------------------------------

        public override void DeserializeValue()
        {
            // The stored value is read as text and parsed as a JSON string array. When that yields
            // null, the checkboxes are left as they were.
            var arrayValue = JSONHelper.DeserializeJson<string[]>(GetTicketValue()?.ToString());

            if (arrayValue != null)
                foreach (var item in Items)
                {
                    // Stored names with no matching item check nothing but stay in the stored
                    // array.
                    item.Selected = arrayValue.Contains(item.Name);
                }

            // The ticket value is replaced by the parsed array, or unset when parsing gave null.
            UpdateTicketValue(arrayValue);
            OnPropertyChanged(nameof(StringValue));
            OnPropertyChanged(nameof(HasValue));
        }

        // ----------------------------------------------------------------------------------------------------------------
    }

    // --------------------------------------------------------------------------------------------------------------------

    public class ManyOfPropetyItemViewModel : ViewModelBase
    {
        // ----------------------------------------------------------------------------------------------------------------

        private bool selected;

        public ManyOfPropetyItemViewModel(string name)
        {
            Name = name;
        }

        // ----------------------------------------------------------------------------------------------------------------

        public string Name { get; set; }

        /// <summary>
        /// Raises a change only when the state actually flips.
        /// </summary>
        public bool Selected
        {
            get
            { return selected; }
            set
            {
                if (value != selected)
                {
                    selected = value;
                    OnPropertyChanged(nameof(Selected));
                }
            }
        }

        // ----------------------------------------------------------------------------------------------------------------
    }

    // --------------------------------------------------------------------------------------------------------------------
}
