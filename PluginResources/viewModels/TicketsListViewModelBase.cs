/*
 * Provides the shared machinery for a model's ticket list: a full list of fetched tickets, a
 * filter manager, and filter chips that the user toggles through commands bound to the view.
 * Subclasses supply how tickets are loaded, which chips exist and which teamspace data is needed.
 * SetNamespace drives loading in a fixed order: the user job, then the teamspace data, then the
 * chips, then the tickets. The chip commands update the filter manager and then call
 * UpdateDisplayedTickets, which rebuilds the visible, sorted TicketsList from fullTicketsList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Input;
using PluginResources.dataStructures;
using PluginResources.helpers;
using repoInterface;
using System.Windows.Media;
using PluginResources.helpers.issueSorter;
using System.Threading;
using System.Windows.Controls;
using PluginResources.viewModels.helpers;
using PluginResources.helpers.ticketFilter;
using PluginResources.exceptions;

namespace PluginResources.viewModels
{
    abstract class TicketsListViewModelBase : ViewModelBase, IModelView
    {
        #region Fields
        protected readonly StateManager stateManager;

        /// <summary>
        /// Backing field for CurrentlySelected; changing it can move the viewpoint.
        /// </summary>
        private Ticket currentlySelected;
        #region Commands
        /// <summary>
        /// Each command field is created on first access of its property and then reused.
        /// </summary>
        protected RelayCommand cmdViewTicketDetails;
        protected RelayCommand cmdNewTicket;
        protected RelayCommand cmdReturnToModelSelect;
        protected RelayCommand cmdRefreshTickets;
        protected RelayCommand cmdSearchUpdate;
        protected RelayCommand cmdDeleteChip;
        protected RelayCommand cmdChipSelected;
        protected RelayCommand cmdChipClicked;
        protected RelayCommand cmdFilterPropertyClicked;
        protected RelayCommand cmdFilterChipDateChanged;
        #endregion
        #endregion

        #region Properties
        protected Namespace Namespace { get; set; }
        /// <summary>
        /// List of <c>Model</c>s that should be displayed in the UI.
        /// </summary>
        public ObservableCollection<Ticket> TicketsList { get; }
        /// <summary>
        /// Holds every ticket fetched for the namespace, unfiltered; TicketsList holds the
        /// filtered, sorted view of it.
        /// </summary>
        protected List<Ticket> fullTicketsList;
        protected ByDateSorter<Ticket> sorter;

        /// <summary>
        /// Assigned by each subclass constructor; the base class never sets it.
        /// </summary>
        protected ITicketFilterManager filterManager;
        #region UI related properties
        /// <summary>
        /// Determines whether the user can click the create new ticket button
        /// </summary>
        public bool CanCreateTicket { get; set; }
        /// <summary>
        /// The search field in the filter area. Only accepts text.
        /// </summary>
        public string SearchField { get; set; }
        /// <summary>
        /// A dictionary of lists Filter chips. Key of the dictionary is the name of the group it belongs to.
        /// </summary>
        public Dictionary<string, List<FilterChip>> FilterChipsDic
        {
            get
            {
                // Rebuilt from FilterChips on each read by grouping chips on their display
                // property name; nothing is cached, so changes to FilterChips show up on the next
                // read.
                var dic = FilterChips.GroupBy(x =>
                {
                    return x.ChipDisplayPropertyName;
                })
                .ToDictionary(x => x.Key, y => y.ToList());
                return dic;
            }
        }

        public FilterChip SelectedChip { get; set; }

        /// <summary>
        /// Chips with these properties are never suggested by the autocomplete predicate below.
        /// </summary>
        private static FilterProperty[] hiddenChipTypes = { FilterProperty.None, FilterProperty.DateFrom, FilterProperty.DateTo};

        public ObservableCollection<FilterChip> FilterChips { get; } = new ObservableCollection<FilterChip>();

        public AutoCompleteFilterPredicate<object> FilterChipPredicate { get; } = new AutoCompleteFilterPredicate<object>((searchText, obj) =>
        {
            FilterChip chip = (FilterChip)obj;
            // A chip is suggested only when text has been typed, the chip is not already checked,
            // its property is not hidden, and its content contains the text ignoring case; for
            // example, typing "high" matches a chip whose content is "High".
            return !string.IsNullOrEmpty(searchText)
                && !chip.IsChecked
                && !hiddenChipTypes.Contains(chip.FilterProperty)
                && chip.ChipContent.IndexOf(searchText, StringComparison.InvariantCultureIgnoreCase) >= 0;
        });
        #endregion
        #endregion

        public TicketsListViewModelBase(StateManager stateManager)
        {
            this.stateManager = stateManager;
            // filterManager is not set here; subclasses must assign it before any filtering runs.
            fullTicketsList = new List<Ticket>();
            sorter = new ByDateSorter<Ticket>();
            TicketsList = new ObservableCollection<Ticket>();
        }

        public void UpdateDisplayedTickets()
        {
            List<Ticket> filteredTickets = new List<Ticket>();
            foreach (Ticket t in fullTicketsList)
            {
                // A ticket is kept only if it belongs to the current model and passes the filter
                // manager's check, so Namespace must already be set.
                if (t.Model == Namespace.Model._id && filterManager.TicketSatisfiesFilters(t))
                {
                    filteredTickets.Add(t);
                }
            }
            // The filtered copy is sorted first, then TicketsList is cleared and refilled so the
            // bound collection is updated in place.
            sorter.Sort(filteredTickets);
            TicketsList.Clear();
            filteredTickets.ForEach(obj => TicketsList.Add(obj));
            OnPropertyChanged(nameof(TicketsList));
        }

        #region ViewModel Interface Methods
        public ICommand ViewTicketDetails
        {
            get
            {
                return cmdViewTicketDetails ?? (cmdViewTicketDetails = new RelayCommand(x =>
                {
                    // Setting CurrentlySelected moves the viewpoint before navigating to the
                    // details view.
                    CurrentlySelected = x as Ticket;
                    stateManager.GoToTicketDetails(Namespace, CurrentlySelected);
                }));
            }
        }

        public abstract string Title
        {
            get;
        }

        public ICommand CreateNewTicket
        {
            get
            {
                return cmdNewTicket ?? (cmdNewTicket = new RelayCommand(x =>
                {
                    stateManager.GoToNewTicket(Namespace, null);
                }, x =>
                {
                    // The command stays disabled until a namespace is set and its model permits
                    // creating tickets.
                    return Namespace != null && Namespace.Model.CanCreateTicket();
                }));
            }
        }

        public ICommand Back
        {
            get
            {
                return cmdReturnToModelSelect ?? (cmdReturnToModelSelect = new RelayCommand(x =>
                {
                    // The search text is cleared and announced before leaving, since SearchField
                    // raises no change notification itself.
                    SearchField = string.Empty;
                    OnPropertyChanged(nameof(SearchField));
                    stateManager.GoToModelSelect(false);
                }));
            }
        }
        
        public ICommand RefreshData
        {
            get
            {
                return cmdRefreshTickets ?? (cmdRefreshTickets = new RelayCommand(x =>
                {
                    // Refresh reloads tickets only; chips and filter state keep their current
                    // values.
                    LoadTickets();
                }));
            }
        }

        public ICommand ChipsPopulated
        {
            get
            {
                return cmdSearchUpdate ?? (cmdSearchUpdate = new RelayCommand(x =>
                {
                    PopulatedEventArgs args = (PopulatedEventArgs)x;
                    foreach (FilterChip c in args.Data)
                    {
                        // Each suggestion shown by the autocomplete gets the current search text
                        // highlighted.
                        c.HighlightContent(SearchField);
                    }
                }));
            }
        }

        public ICommand DeleteChip
        {
            get
            {
                return cmdDeleteChip ?? (cmdDeleteChip = new RelayCommand(x =>
                {
                    FilterChip c = (FilterChip)x;
                    c.IsChecked = false;
                    // Chips with FilterProperty.None are removed from the collection, while other
                    // chips stay so they can be selected again.
                    if(c.FilterProperty == FilterProperty.None)
                    {
                        FilterChips.Remove(c);
                    }
                    filterManager.UpdateFilter(c.FilterProperty, c.FilterValue, false);
                    UpdateDisplayedTickets();
                }));
            }
        }

        public ICommand ChipSelected
        {
            get
            {
                return cmdChipSelected ?? (cmdChipSelected = new RelayCommand(x =>
                {
                    var args = (System.Windows.Input.KeyEventArgs)x;
                    // Return with typed text adds a chip; Backspace on an empty search box clears
                    // all checked chips.
                    if(args.Key == System.Windows.Input.Key.Return)
                    {
                        if(string.IsNullOrEmpty(SearchField) == false)
                        {
                            AddSelectedChip();
                        } 
                    } else if(args.Key == System.Windows.Input.Key.Back && string.IsNullOrEmpty(SearchField))
                    {
                        ClearSelectedChips();
                    }
                }));
            }
        }

        private void ClearSelectedChips()
        {
            // The checked chips are copied to a list first, because removing from FilterChips
            // while enumerating a Where query over it would fail.
            List<FilterChip> selected = FilterChips.Where(c => c.IsChecked).ToList();
            foreach (FilterChip chip in selected)
            {
                chip.IsChecked = false;
                if (chip.FilterProperty == FilterProperty.None)
                {
                    FilterChips.Remove(chip);
                }
            }
            // All filters are cleared, including the defaults set by ReloadChips, so every ticket
            // for the model becomes visible.
            filterManager.ClearFilters();
            UpdateDisplayedTickets();
        }

        private void AddSelectedChip()
        {
            // SelectedChip is the autocomplete suggestion the user picked; with none picked, the
            // typed text becomes a new text chip added to FilterChips.
            if (SelectedChip != null)
            {
                SelectedChip.IsChecked = true;
                filterManager.UpdateFilter(SelectedChip.FilterProperty, SelectedChip.FilterValue, true);
            } else
            {
                //Create a new text search option
                TextFilterChip chip = new TextFilterChip(SearchField);
                FilterChips.Add(chip);
                filterManager.UpdateFilter(chip.FilterProperty, chip.FilterValue, true);
            }
            // Clearing SearchField needs an explicit notification for the view to empty the box.
            SearchField = null;
            OnPropertyChanged(nameof(SearchField));
            UpdateDisplayedTickets();
        }

        public ICommand ChipClicked
        {
            get
            {
                return cmdChipClicked ?? (cmdChipClicked = new RelayCommand(x =>
                {
                    FilterChip c = (FilterChip)x;
                    // Clicking a suggestion always activates it, unlike FilterPropertyClicked,
                    // which toggles.
                    c.IsChecked = true;
                    filterManager.UpdateFilter(c.FilterProperty, c.FilterValue, true);
                    SearchField = null;
                    OnPropertyChanged(nameof(SearchField));
                    UpdateDisplayedTickets();
                }));
            }
        }

        public ICommand FilterPropertyClicked
        {
            get
            {
                return cmdFilterPropertyClicked ?? (cmdFilterPropertyClicked = new RelayCommand(x =>
                {
                    FilterChip c = (FilterChip)x;
                    // The chip's new checked state decides whether its filter is added or removed.
                    c.IsChecked = !c.IsChecked;
                    filterManager.UpdateFilter(c.FilterProperty, c.FilterValue, c.IsChecked);
                    UpdateDisplayedTickets();
                }));
            }
        }


        public ICommand FilterChipDateChanged
        {
            get
            {
                return cmdFilterChipDateChanged ?? (cmdFilterChipDateChanged = new RelayCommand(x =>
                {
                    DateFilterChip c = (DateFilterChip)x;
                    // Only a non-empty date activates the chip; clearing the date neither unchecks
                    // it nor removes its filter.
                    if (string.IsNullOrEmpty(c.FilterValue) == false)
                    {
                        c.IsChecked = true;
                        filterManager.UpdateFilter(c.FilterProperty, c.FilterValue, true);
                        UpdateDisplayedTickets();
                    }
                }));
            }
        }

        public bool DisplayBackButton
        {
            get { return true; }
        }

        public bool CanLogOut
        {
            get { return true; }
        }

        public Ticket CurrentlySelected
        {
            get { return currentlySelected; }
            set
            {
                // Assigning the same ticket again does nothing, so the viewpoint is not moved
                // twice.
                if(currentlySelected != value)
                {
                    currentlySelected = value;
                    OnPropertyChanged("CurrentlySelected");
                    // Tickets without a viewpoint leave the view where it is.
                    if (currentlySelected?.Viewpoint != null)
                    {
                        MoveViewpoint(currentlySelected.Viewpoint);
                    }
                }
            }
        }

        public Brush BackgroundColor
        {
            get { return Utility.GetResource<SolidColorBrush>("DefaultBackground"); }
        }

        abstract public string TicketType
        {
            get;
        }
        #endregion

        #region Internal Methods
        /// <summary>
        /// Adds a ticket to the list of tickets.
        /// </summary>
        /// <param name="ticket"> ticket information retrieved from server</param>
        internal void AddTicket(Ticket ticket)
        {
            // The thumbnail request starts before the ticket is added; the image is assigned later
            // through BeginInvoke.
            FetchThumbnail(ticket);
            fullTicketsList.Add(ticket);
            UpdateDisplayedTickets();
        }

        protected abstract void LoadTickets();

        protected abstract void ReloadChips();

        protected void FetchThumbnail(Ticket ticket)
        {
            // A null ticket or an empty thumbnail link means no request is made.
            string thumbnailLink = ticket?.TicketDetails.thumbnail;
            if (!string.IsNullOrEmpty(thumbnailLink))
            {
                stateManager.Controller.GetBinaryStream(thumbnailLink,
                        (stream, ex) =>
                        {
                            if (stream != null)
                            {
                                // The stream is read into bytes inside the callback, and only the
                                // image creation and assignment go through BeginInvoke.
                                byte[] data = Utility.StreamToBytes(stream);
                                BeginInvoke(() =>
                                {
                                    ticket.Thumbnail = Utility.BytesToBitImage(data);
                                });
                            }
                            else if (ex != null)
                            {
                                Utility.ShowError("Failed to fetch tickets thumbnail", "Server Error", ex);
                            }
                        }
                    );
            }
        }
        #endregion
        #region IModelView Methods
        private void MoveViewpoint(Viewpoint vp)
        {
            try
            {
                // The viewpoint is converted to a view and moved using the model's units.
                stateManager.InteractionManager.MoveViewpoint(vp.ToView(), Namespace.Model.Units);
            }
            catch (RotatedClipException)
            {
                // A RotatedClipException gets its own warning; any other failure is reported by
                // its message without being rethrown.
                Utility.TriggerRotatedClipBoxWarning(stateManager.Host);
            }
            catch (Exception e)
            {
                Utility.ShowError(e.Message, "Application Error");
            }
        }

        /// <summary>
        /// Sets the data model needed to display issues.
        /// </summary>
        /// <param name="nameSpace"> Teamspace and model details</param>
        internal void SetNamespace(Namespace nameSpace)
        {
            // Title depends on Namespace, so its change is announced right after the assignment.
            Namespace = nameSpace;
            OnPropertyChanged(nameof(Title));
            // Only the displayed list is cleared here; fullTicketsList is replaced when the
            // results of LoadTickets are converted.
            TicketsList.Clear();
            // WaitOne blocks the calling thread until the user-job callback runs. Set is called on
            // both error and success, so the wait ends in both cases, and the handle is disposed
            // once the wait returns.
            ManualResetEvent userJobWait = new ManualResetEvent(false);
            stateManager.Controller.GetUserJob(Namespace.Model.teamspace,
                    (job, ex) =>
                    {
                        if (ex != null)
                        {
                            Utility.ShowError("Failed to get user's job", "Server Error", ex);
                        }
                        else
                        {
                            Namespace.userJob = job;
                        }
                        userJobWait.Set();
                    }
                );
            userJobWait.WaitOne();
            userJobWait.Dispose();
            
            // The order matters: GetTeamSpaceData, which also blocks, fills the namespace data
            // that ReloadChips builds chips from. The default filters ReloadChips sets are then in
            // place before LoadTickets delivers tickets.
            GetTeamSpaceData(nameSpace.Model);
            ReloadChips();

            // LoadTickets returns without waiting; tickets appear when its callback completes.
            LoadTickets();
        }

        protected abstract void GetTeamSpaceData(Model model);
        #endregion
    }
}
