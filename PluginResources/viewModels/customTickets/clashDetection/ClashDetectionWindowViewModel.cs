/*
 * Backs a window that pairs the clashes of a host clash report with tickets of one template and
 * syncs the differences in a chosen direction. Setting SelectedReport or SelectedTemplate reruns
 * PopulateClashItems, which pairs clashes to tickets by GUID and feeds RefreshLists; setting
 * SyncDirection reruns only RefreshLists. RefreshLists splits the pairs into NewItems and
 * UpdateItems and calls DetermineState, whose SyncState setter rewrites the notification text.
 * SyncCommand sends the selected rows either to the server in batches through
 * stateManager.Controller, or back to the host through InteractionManager.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using PluginResources.dataStructures;
using PluginResources.helpers;
using repoInterface;
using repoInterface.dataTypes.customTickets;

namespace PluginResources.viewModels.customTickets.clashDetection
{
    internal class ClashDetectionWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Clashes last read from the selected report, kept so a template change can re-pair them
        /// without asking the host again.
        /// </summary>
        private readonly List<Clash> clashes = new List<Clash>();
        /// <summary>
        /// Every clash/ticket pair for the current report and template, including pairs that
        /// RefreshLists later drops.
        /// </summary>
        private readonly List<ClashTicketTuple> clashItems = new List<ClashTicketTuple>();
        /// <summary>
        /// Held by reference, so whatever it contains when PopulateClashItems runs is what gets
        /// paired.
        /// </summary>
        private readonly List<CustomTicket> tickets;
        private readonly List<CustomTicketTemplate> templates;
        private readonly StateManager stateManager;
        /// <summary>
        /// Takes a follow-up action; both commands that use it do their work only through that
        /// callback, and nothing happens when it is null.
        /// </summary>
        private readonly Action<Action> fetchTickets;
        private readonly Model model;
        private TemplateViewModel selectedTemplate;
        private string selectedReport;
        private SyncMode syncMode;
        private SyncStatus syncState;
        /// <summary>
        /// Static fields are initialised before any instance exists, so these start with the INIT
        /// text although the statics are declared further down.
        /// </summary>
        private string notificationMessage = initSyncMessage;
        private string notificationTitle = initSyncTitle;
        private string serverError;
        private int tabIndex;
        private RelayCommand resetSyncStatus;
        private ICommand changeSyncModeCommand;
        private ICommand refreshCommand;
        private ICommand syncCommand;
        /// <summary>
        /// The four collections are created before InitWindow, because the setters it triggers fill
        /// and read them.
        /// </summary>
        internal ClashDetectionWindowViewModel(Model model, StateManager stateManager, List<CustomTicketTemplate> templates, List<CustomTicket> tickets, Action<Action> fetchTickets)
        {
            ClashReports = new ObservableRangeCollection<string>();
            Templates = new ObservableCollection<TemplateViewModel>();
            NewItems = new ClashListItemCollectionViewModel();
            UpdateItems = new ClashListItemCollectionViewModel();

            this.model = model;
            this.stateManager = stateManager;
            this.templates = templates;
            this.tickets = tickets;
            this.fetchTickets = fetchTickets;

            InitWindow();
        }

        public ClashListItemCollectionViewModel UpdateItems { get; }

        public ClashListItemCollectionViewModel NewItems { get; }

        public ObservableCollection<TemplateViewModel> Templates { get; }

        public ObservableRangeCollection<string> ClashReports { get; }

        public TemplateViewModel SelectedTemplate
        {
            get => selectedTemplate;
            set
            {
                // On the first call from InitWindow no report is selected yet, so DetermineState
                // yields INIT and PopulateClashItems returns early; later, passing false reuses
                // the cached clashes with the new template's tickets.
                if (value != selectedTemplate)
                {
                    selectedTemplate = value;
                    DetermineState();
                    OnPropertyChanged(nameof(SelectedTemplate));
                    PopulateClashItems(false);
                }
            }
        }

        public string SelectedReport
        {
            get => selectedReport;
            set
            {
                // A report change reads the clashes from the host again, since PopulateClashItems
                // runs with its default.
                if (value != selectedReport)
                {
                    selectedReport = value;
                    DetermineState();
                    OnPropertyChanged(nameof(SelectedReport));
                    PopulateClashItems();
                }
            }
        }

        public string HostName => stateManager.InteractionManager.HostName;

        public SyncMode SyncDirection
        {
            get => syncMode;
            set
            {
                if (value != syncMode)
                {
                    syncMode = value;
                    DetermineState();
                    // Rows in NewItems can be selected only for the SyncTo3dRepo direction.
                    NewItems.CanSelectItems = value == SyncMode.SyncTo3dRepo;
                    OnPropertyChanged(nameof(SyncDirection));
                    // Re-splits the existing pairs for the new direction without reading the host
                    // or the tickets again.
                    RefreshLists();
                }
            }
        }

        public SyncStatus SyncState
        {
            get => syncState;
            set
            {
                if (value != syncState)
                {
                    // PENDING and IN_PROGRESS have no case, so the previous notification text
                    // stays until other code changes it; since an unchanged value is ignored, the
                    // text is rewritten only on a real state change.
                    syncState = value;

                    // Modify the notification popover
                    switch (value)
                    {
                        case SyncStatus.INIT:
                            NotificationMessage = initSyncMessage;
                            NotificationTitle = initSyncTitle;
                            break;
                        case SyncStatus.FAILED:
                            // The target named here follows SyncDirection at the moment of the
                            // change.
                            NotificationMessage = $"There was an error whilst trying to synchronise the clash detection tickets with {(SyncDirection == SyncMode.SyncTo3dRepo ? "alsaTor" : HostName)}.";
                            NotificationTitle = "Synchronisation Errored";
                            break;
                        case SyncStatus.SUCCESS:
                            NotificationTitle = "Synchronisation Successful";
                            NotificationMessage = $"The clash detection tickets were successfully synced to {(SyncDirection == SyncMode.SyncTo3dRepo ? "alsaTor" : HostName)}.";
                            break;
                        case SyncStatus.NO_DIFF:
                            NotificationMessage = "No new clashes or existing clashes with changes have been detected.";
                            NotificationTitle = "No changes found";
                            break;
                    }

                    OnPropertyChanged(nameof(SyncState));
                }
            }
        }

        public string NotificationMessage
        {
            get => notificationMessage;
            set
            {
                if (value != notificationMessage)
                {
                    notificationMessage = value;
                    OnPropertyChanged(nameof(NotificationMessage));
                }
            }
        }

        public string NotificationTitle
        {
            get => notificationTitle;
            set
            {
                if (value != notificationTitle)
                {
                    notificationTitle = value;
                    OnPropertyChanged(nameof(NotificationTitle));
                }
            }
        }

        public string ServerError
        {
            get => serverError;
            set
            {
                if (value != serverError)
                {
                    serverError = value;
                    OnPropertyChanged(nameof(ServerError));
                }
            }
        }

        public int TabIndex
        {
            get => tabIndex;
            set
            {
                if (value != tabIndex)
                {
                    tabIndex = value;
                    OnPropertyChanged(nameof(TabIndex));
                }
            }
        }

        /// <summary>
        /// Each command is created on first read and cached in its field; this one re-pairs,
        /// re-reading the host clashes, after fetchTickets calls back.
        /// </summary>
        public ICommand ResetSyncStatus => resetSyncStatus ?? (resetSyncStatus = new RelayCommand(p =>
        {
            fetchTickets?.Invoke(() => PopulateClashItems());
        }));

        public ICommand ChangeSyncModeCommand => changeSyncModeCommand ?? (changeSyncModeCommand = new RelayCommand(p =>
        {
            // Only a boxed SyncMode parameter changes the direction; any other value is ignored.
            if (p is SyncMode mode)
                SyncDirection = mode;
        }));

        public ICommand RefreshCommand => refreshCommand ?? (refreshCommand = new RelayCommand(x =>
        {
            fetchTickets?.Invoke(() => FetchClashReports());
        }));

        public ICommand SyncCommand => syncCommand ?? (syncCommand = new RelayCommand(_ =>
        {
            // No predicate is given, so the command is always enabled and the direction alone
            // decides the target.
            if (SyncDirection == SyncMode.SyncTo3dRepo)
                SyncTo3dRepo();
            else
                SyncToHost();
        }));

        private static readonly string initSyncMessage = "Please confirm your selected clash report, ticket template and choose a sync direction.";
        private static readonly string initSyncTitle = "Configure your options";

        /// <summary>
        /// Determines the widget's state. The widget should only be enabled if
        /// the direction in which to sync has been chosen.
        /// </summary>
        private void DetermineState()
        {
            // Checks run in order: any missing input gives INIT, otherwise two empty lists give
            // NO_DIFF, otherwise PENDING. Example: direction, report and template set with 0 new
            // and 0 update rows gives NO_DIFF. Running it replaces a SUCCESS or FAILED state.
            if (SyncDirection == SyncMode.INIT || selectedReport == null || selectedTemplate == null)
            {
                SyncState = SyncStatus.INIT;
            }
            else if (!UpdateItems.ItemsPresent && !NewItems.ItemsPresent)
            {
                SyncState = SyncStatus.NO_DIFF;
            }
            else
                SyncState = SyncStatus.PENDING;
        }

        private void SyncTo3dRepo()
        {
            // IN_PROGRESS has no case in the SyncState setter, so the title is set here.
            SyncState = SyncStatus.IN_PROGRESS;
            NotificationTitle = "Synchronising - Create new tickets";

            // The async lambda becomes an Action, so InvokeBackground returns at its first await,
            // and the remaining steps resume on the dispatcher thread, where the property changes
            // raise their events.
            InvokeBackground(async () =>
            {
                // Selections are copied up front, so changing them during the run has no effect on
                // it.
                var toPost = NewItems.SelectedItems.ToArray();
                var toUpdate = UpdateItems.SelectedItems.ToArray();

                //The new clashes (clashes without existing corresponding tickets) will be uploaded as new issues
                int batchSize = 40;

                // Example with 95 new rows: batches start at i = 0, 40 and 80 with 40, 40 and 15
                // tickets, and progress reads [1/95], [41/95] and [81/95].
                for (var i = 0; i < toPost.Length; i += batchSize)
                {
                    // Show some progress
                    NotificationMessage = $"[{i + 1}/{toPost.Length}] Processing tickets...";
                    // The short await lets the dispatcher handle pending work, such as showing the
                    // new message, before the batch is built.
                    await Task.Delay(50);

                    var ticketsToPost = new List<CustomTicket>();

                    // Prepare for batch posting the new tickets
                    for (var j = i; j < i + batchSize && j < toPost.Length; ++j)
                    {
                        var item = toPost[j];
                        ticketsToPost.Add(item.clashTicketTuple.GetTicketObjToImport(SelectedTemplate.template, stateManager.InteractionManager, model.Units));
                    }

                    // Send the request to the server
                    NotificationMessage = $"[{i + 1}/{toPost.Length}] Sending to server...";
                    // The import call reports through a callback, so a pool thread blocks on
                    // waitLock until the callback sets it; the await therefore resumes only after
                    // the server has answered this batch.
                    await Task.Run(() =>
                    {
                        using (var waitLock = new System.Threading.ManualResetEventSlim(false))
                        {
                            stateManager.Controller.ImportCustomTickets(model, ticketsToPost, SelectedTemplate.Id, (tickets, ex) =>
                            {
                                if (ex != null)
                                {
                                    SyncState = SyncStatus.FAILED;
                                    ServerError = ex.Message;
                                }
                                waitLock.Set();
                            });

                            waitLock.Wait();
                        }
                    });

                    // A failed batch stops the loop, and batches already sent stay sent.
                    if (SyncState == SyncStatus.FAILED) break;
                }

                // Updating the tickets of the issues which already have tickets (intersecting issues)
                if (SyncState != SyncStatus.FAILED)
                {
                    // Updates run only when every create batch succeeded, with the same batch size
                    // and progress format.
                    for (var i = 0; i < toUpdate.Length; i += batchSize)
                    {
                        // Show some progress
                        NotificationTitle = "Synchronising - Update existing tickets";
                        NotificationMessage = $"[{i + 1}/{toUpdate.Length}] Processing tickets...";
                        await Task.Delay(50);

                        var ticketsToUpdate = new List<Dictionary<string, object>>();

                        // Prepare for batch updating the existing tickets
                        for (var j = i; j < i + batchSize && j < toUpdate.Length; ++j)
                        {
                            var item = toUpdate[j];
                            // Each selected row contributes one dictionary of changes built
                            // against the selected template.
                            ticketsToUpdate.Add(item.clashTicketTuple.GetChangesToTicket(SelectedTemplate.template));
                        }

                        // Send request to the server
                        NotificationMessage = $"[{i + 1}/{toUpdate.Length}] Sending to server...";
                        await Task.Run(() =>
                        {
                            using (var waitLock = new System.Threading.ManualResetEventSlim(false))
                            {
                                stateManager.Controller.UpdateManyCustomTickets(model, ticketsToUpdate, SelectedTemplate.Id, ex =>
                                {
                                    if (ex != null)
                                    {
                                        SyncState = SyncStatus.FAILED;
                                        ServerError = ex.Message;
                                    }
                                    waitLock.Set();
                                });

                                waitLock.Wait();
                            }
                        });

                        if (SyncState == SyncStatus.FAILED) break;
                    }
                }

                // SUCCESS is set even when nothing was selected, since both loops then run zero
                // times.
                if (SyncState != SyncStatus.FAILED)
                    SyncState = SyncStatus.SUCCESS;
            });
        }

        /// <summary>
        /// Unlike SyncTo3dRepo this work is synchronous: InvokeBackground blocks the caller until
        /// UpdateClashes returns, and SUCCESS is set right after.
        /// </summary>
        private void SyncToHost()
        {
            SyncState = SyncStatus.IN_PROGRESS;
            NotificationTitle = "Synchronising";
            NotificationMessage = $"Updating clash data in {HostName}...";
            InvokeBackground(() =>
            {
                // The syncToHost method only requires the updated set of clashes, so we ignore all other 'new items' and unchanged items.
                var toPost = new List<Clash>();

                foreach (var item in UpdateItems.SelectedItems)
                {
                    var clashToUpdate = item.clashTicketTuple.GetClashObjToUpdate();
                    toPost.Add(clashToUpdate);
                }

                stateManager.InteractionManager.UpdateClashes(selectedReport, toPost);
                SyncState = SyncStatus.SUCCESS;
            });
        }

        /// <summary>
        /// Templates must hold at least one entry, because First throws InvalidOperationException
        /// on an empty list and construction fails.
        /// </summary>
        private void InitWindow()
        {
            foreach (var template in templates)
                Templates.Add(new TemplateViewModel(template));

            SelectedTemplate = Templates.First();
            // Passing true takes the first report selection from the host's currently selected
            // report.
            FetchClashReports(true);
        }

        private void FetchClashReports(bool setSelectionFromHost = false)
        {
            var selection = setSelectionFromHost ? stateManager.InteractionManager.GetSelectedClashReport() : SelectedReport;
            ClashReports.Clear();
            ClashReports.AddRange(stateManager.InteractionManager.GetClashReports());
            // Keeps the earlier selection if the report still exists, otherwise falls back to the
            // first report, or to null when there are none. A kept selection is paired again, as
            // the setter skips an unchanged value.
            var report = ClashReports.FirstOrDefault(r => r == selection) ?? ClashReports.FirstOrDefault();
            // Example: reports ["A", "B"] with selection "C" gives "A"; with no reports the result
            // is null, and a null SelectedReport leaves INIT state and no pairs.
            if (report == SelectedReport) PopulateClashItems(); else SelectedReport = report;
        }

        private void PopulateClashItems(bool fetchClashes = true)
        {
            // Cleared first, so a missing report or template leaves no pairs behind.
            clashItems.Clear();

            if (SelectedReport == null || SelectedTemplate == null) return;

            if (fetchClashes)
            {
                clashes.Clear();
                clashes.AddRange(stateManager.InteractionManager.GetClashesFromReport(SelectedReport, model.Units));
            }

            //Figure out how any of the clashes are updates
            var ticketsById = new Dictionary<string, CustomTicket>();
            foreach(var ticket in tickets)
            {
                if(ticket.type == SelectedTemplate.Id)
                {
                    var guid = ticket.GetPropertyValue<string>("GUID", "clash");
                    // A ticket without a clash GUID pairs with no clash, and of two tickets with
                    // the same GUID the first is kept.
                    if (guid != null && !ticketsById.ContainsKey(guid)) ticketsById.Add(guid, ticket);
                }
            }

            foreach (var clash in clashes)
            {
                // Pairing uses an exact string match on Guid.ToString(), which is lowercase and
                // hyphenated, so a ticket GUID stored in another format finds no clash.
                var clashId = clash.Guid.ToString();
                CustomTicket ticket = null;
                if (ticketsById.TryGetValue(clashId, out var t))
                {
                    ticket = t;
                    // Removing the match lets a ticket pair with one clash only: a second clash
                    // with the same Guid gets no ticket, and the entries left are tickets without
                    // a clash. Example: clashes c1, c2 and tickets for c2, c3 give (null, c1),
                    // (t2, c2), then (t3, null).
                    ticketsById.Remove(clashId);
                }

                var tuple = new ClashTicketTuple(ticket, clash);
                clashItems.Add(tuple);
            }

            //Add tickets with no corresponding clash
            foreach (var ticket in ticketsById.Values)
            {
                var tuple = new ClashTicketTuple(ticket, null);
                clashItems.Add(tuple);
            }

            RefreshLists();
        }

        private void RefreshLists()
        {
            // Until a direction is chosen nothing is split, and TabIndex and SyncState are left as
            // they are.
            if (SyncDirection == SyncMode.INIT) return;

            List<ClashTicketTuple> newItems = new List<ClashTicketTuple>();
            List<ClashTicketTuple> updateItems = new List<ClashTicketTuple>();

            foreach (var item in clashItems)
            {
                // Update pairs are kept for both directions; other pairs are kept only if
                // importable in the current direction, and the rest appear in neither list.
                if (item.IsUpdate)
                {
                    updateItems.Add(item);
                }
                else if ((item.IsImportTo3DRepo && SyncDirection == SyncMode.SyncTo3dRepo) || (item.IsImportToHost && SyncDirection == SyncMode.SyncToHost))
                {
                    newItems.Add(item);
                }
            }

            NewItems.SetItems(newItems, SyncDirection);
            UpdateItems.SetItems(updateItems, SyncDirection);

            // Set the selected tab index
            TabIndex = NewItems.ItemsPresent && SyncDirection == SyncMode.SyncTo3dRepo ? 0 : 1;
            // Runs after both lists are set, so NO_DIFF reflects their new contents.
            DetermineState();
        }
    }
}
