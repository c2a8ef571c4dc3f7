/*
 * Keeps the list of clash rows for a clash-detection ticket, along with a three-state "select all"
 * flag that tracks each row's selection. SetItems rebuilds the rows from clash tuples and gives
 * each row ItemSelectedChanged as its callback. It then sets the header flag from CanSelectItems.
 * When a row changes, the callback recounts the selected rows and updates the header without
 * writing back to the rows. Setting AllSelected from outside pushes the value down to every row.
 */
using PluginResources.dataStructures;
using PluginResources.helpers;
using PluginResources.viewModels.components;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace PluginResources.viewModels.customTickets.clashDetection
{
    // --------------------------------------------------------------------------------------------------------------------

    internal class ClashListItemCollectionViewModel : ViewModelBase
    {
        // ----------------------------------------------------------------------------------------------------------------

        private bool? allSelected = false;
        /// <summary>
        /// SetItems uses this as the starting value of AllSelected, so when it is false, freshly
        /// loaded rows start unselected.
        /// </summary>
        private bool canSelectItems = true;

        // ----------------------------------------------------------------------------------------------------------------

        public ClashListItemCollectionViewModel()
        {
            Items = new ObservableRangeCollection<ClashListItemViewModel>();
        }

        // ----------------------------------------------------------------------------------------------------------------

        public ObservableRangeCollection<ClashListItemViewModel> Items { get; }

        public IEnumerable<ClashListItemViewModel> SelectedItems => Items.Where(i => i.IsSelected);

        public int ItemsCount => Items.Count;

        public bool ItemsPresent => ItemsCount > 0;

        public IconViewModel IconHeaderVM => new IconViewModel() { PrimaryColor = Utility.GetResource<SolidColorBrush>("BaseMain") };

        public bool SelectedItemsPresent => Items.Any(i => i.IsSelected);

        public bool? AllSelected
        {
            get
            { return allSelected; }
            set
            {
                // An outside assignment always passes true, so the new value is also applied to
                // every row.
                SetAllSelected(value, true);
            }
        }

        /// <summary>
        /// setAllItems is false when the change comes from a row (ItemSelectedChanged). In that
        /// case only the header is updated, and the rows keep the mixed selection the user made.
        /// </summary>
        private void SetAllSelected(bool? value, bool setAllItems)
        {
            if (value != allSelected)
            {
                allSelected = value;
                OnPropertyChanged(nameof(AllSelected));
                if (setAllItems)
                {
                    foreach (var item in Items)
                        item.SetSelected(value.Value, false);
                    OnPropertyChanged(nameof(SelectedItemsPresent));
                }
            }
        }

        public bool CanSelectItems
        {
            get
            { return canSelectItems; }
            set
            {
                if (value != canSelectItems)
                {
                    canSelectItems = value;
                    OnPropertyChanged(nameof(CanSelectItems));
                }
            }
        }

        // ----------------------------------------------------------------------------------------------------------------

        private void ItemSelectedChanged()
        {
            // Example with 5 rows: 5 selected gives true, 2 selected gives null (mixed), 0
            // selected gives false. An empty list gives 0 == 0 and so counts as all selected.
            int selectedCount = Items.Count(i => i.IsSelected);

            bool? value = false;
            if (selectedCount == ItemsCount)
                value = true;
            else if (selectedCount > 0)
                value = null;

            SetAllSelected(value, false);
            OnPropertyChanged(nameof(SelectedItemsPresent));
        }

        internal void SetItems(IEnumerable<ClashTicketTuple> clashTicketTuples, SyncMode syncMode)
        {
            // The reset to false comes before the rows are added. This makes the later assignment
            // of CanSelectItems a real change, so it reaches the new rows. If allSelected were
            // already true and not reset, assigning true again would do nothing, and the new rows
            // would stay unselected.
            Items.Clear();
            AllSelected = false;

            // Each row gets this object's ItemSelectedChanged to call back, which keeps the header
            // in step.
            Items.AddRange(clashTicketTuples.Select(c => new ClashListItemViewModel(c, syncMode, ItemSelectedChanged)));

            AllSelected = CanSelectItems;
            // These properties are computed from Items and raise no events themselves, so bound
            // views are told to refresh here.
            OnPropertyChanged(nameof(ItemsCount));
            OnPropertyChanged(nameof(ItemsPresent));
            OnPropertyChanged(nameof(SelectedItemsPresent));
            OnPropertyChanged(nameof(CanSelectItems));
        }

        // ----------------------------------------------------------------------------------------------------------------
    }

    // --------------------------------------------------------------------------------------------------------------------
}
