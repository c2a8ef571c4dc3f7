/*
 * Builds the per-row display data for clash list entries. ClashListItemViewModel takes a
 * ClashTicketTuple, reads eight value pairs from it and turns each into a ClashPropertyViewModel,
 * ordering each pair by the sync direction. ClashPropertyViewModel then works out which values to
 * show and whether to highlight a change. Selection changes go through SetSelected, which can
 * notify an owner through an optional callback.
 */
using System;
using System.Windows;
using System.Windows.Media;
using PluginResources.dataStructures;
using PluginResources.helpers;
using PluginResources.viewModels.components;

namespace PluginResources.viewModels.customTickets.clashDetection
{
    public class ClashPropertyViewModel : ViewModelBase
    {
        private readonly bool isUpdate;

        public ClashPropertyViewModel(bool isUpdate, string value, string oldValue)
        {
            Value = value;
            OldValue = oldValue;
            this.isUpdate = isUpdate;
        }

        public string Value { get; }

        public string OldValue { get; }

        /// <summary>
        /// True only for update rows whose two values differ. Example: isUpdate true, Value
        /// "Closed" and OldValue "Open" show both and highlight green; Value "" with OldValue
        /// "Open" highlights red; a non-update row never highlights.
        /// </summary>
        private bool UpdatesToDifferentValue => isUpdate && (Value != OldValue);

        public bool ShowNewValue => !string.IsNullOrWhiteSpace(Value);

        public bool ShowOldValue => UpdatesToDifferentValue && !string.IsNullOrWhiteSpace(OldValue);

        public bool HighlightGreen => UpdatesToDifferentValue && !string.IsNullOrWhiteSpace(Value);

        public bool HighlightRed => UpdatesToDifferentValue && string.IsNullOrWhiteSpace(Value);

        public IconViewModel IconViewModel
        {
            get
            {
                // A new IconViewModel is built on each read, with the success brushes used only
                // when HighlightGreen holds.
                var iconColour = HighlightGreen ?
                    Utility.GetResource<SolidColorBrush>("SuccessLight") :
                    Utility.GetResource<SolidColorBrush>("BaseLight");

                var iconTextColour = HighlightGreen ?
                    Utility.GetResource<SolidColorBrush>("SuccessLightest") :
                    Utility.GetResource<SolidColorBrush>("BaseLightest");

                return new IconViewModel
                {
                    PrimaryColor = iconColour,
                    SecondaryColor = iconTextColour
                };
            }
        }
    }

    public class ClashListItemViewModel : ViewModelBase
    {
        protected SyncMode syncMode;
        private bool isSelected;
        /// <summary>
        /// The pair this row displays, which the window view model reads back when syncing.
        /// </summary>
        internal readonly ClashTicketTuple clashTicketTuple;
        /// <summary>
        /// Optional owner callback, run only when selection changes through IsSelected or
        /// SetSelected with fireSelectedChanged true.
        /// </summary>
        private readonly Action selectedChanged;

        internal ClashListItemViewModel(ClashTicketTuple clashTicketTuple, SyncMode syncMode, Action selectedChanged = null)
        {
            this.syncMode = syncMode;
            this.clashTicketTuple = clashTicketTuple;
            this.selectedChanged = selectedChanged;
            InitializeProperties();
        }

        public bool IsSelected
        {
            get => isSelected;
            set => SetSelected(value, true);
        }

        /// <summary>
        /// Does nothing when the value is unchanged. PropertyChanged fires on every change, but the
        /// callback only when fireSelectedChanged is true, which lets an owner set many rows
        /// without a callback per row.
        /// </summary>
        internal void SetSelected(bool value, bool fireSelectedChanged)
        {
            if (value != isSelected)
            {
                isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
                if (fireSelectedChanged)
                    selectedChanged?.Invoke();
            }
        }

        public ClashPropertyViewModel Name { get; set; }

        public ClashPropertyViewModel Status { get; set; }

        public ClashPropertyViewModel ApprovedBy { get; set; }

        public ClashPropertyViewModel ApprovalDate { get; set; }

        public ClashPropertyViewModel AssignedTo { get; set; }

        public ClashPropertyViewModel Group { get; set; }

        public ClashPropertyViewModel ClashPoint { get; set; }

        public ClashPropertyViewModel Distance { get; set; }

        private ClashPropertyViewModel CreatePropertyViewModel(Tuple<string, string> propertyValues)
        {
            // Item1 becomes Value when syncing with SyncTo3dRepo and OldValue in any other mode.
            // Example: ("A", "B") gives Value "A" and OldValue "B" for SyncTo3dRepo, and the
            // reverse otherwise.
            return new ClashPropertyViewModel(
                clashTicketTuple.IsUpdate,
                syncMode == SyncMode.SyncTo3dRepo ? propertyValues.Item1 : propertyValues.Item2,
                syncMode == SyncMode.SyncTo3dRepo ? propertyValues.Item2 : propertyValues.Item1
            );
        }

        /// <summary>
        /// Runs once from the constructor with the syncMode given there; the eight properties raise
        /// no change notification, so a row must be rebuilt to show another mode.
        /// </summary>
        private void InitializeProperties()
        {
            var name = clashTicketTuple.GetName();
            var status = clashTicketTuple.GetStatus();
            var approvedBy = clashTicketTuple.GetApprovedBy();
            var approvedAt = clashTicketTuple.GetApprovedAt();
            var assignedTo = clashTicketTuple.GetAssignedTo();
            var group = clashTicketTuple.GetGroup();
            var clashPoint = clashTicketTuple.GetClashPoint();
            var distance = clashTicketTuple.GetDistance();

            this.Name = CreatePropertyViewModel(name);
            this.Status = CreatePropertyViewModel(status);
            this.ApprovedBy = CreatePropertyViewModel(approvedBy);
            this.ApprovalDate = CreatePropertyViewModel(approvedAt);
            this.AssignedTo = CreatePropertyViewModel(assignedTo);
            this.Group = CreatePropertyViewModel(group);
            this.ClashPoint = CreatePropertyViewModel(clashPoint);
            this.Distance = CreatePropertyViewModel(distance);
        }
    }
}
