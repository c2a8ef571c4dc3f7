/*
 * Shows the custom tickets of one model namespace as a filterable list and mirrors the displayed
 * tickets as coloured pins in the host viewer. SetData must be called first: it stores the
 * namespace, loads templates while blocking until the controller answers, and then requests
 * tickets. Fetched tickets are applied on the UI thread, wrapped in view models only when their
 * type matches a loaded template, and pushed through the filter manager into the displayed list
 * and the pin set. Selecting a ticket moves the viewpoint and highlights its pin, and clicking a
 * pin feeds back into selection and navigation.
 */
using PluginResources.dataStructures;
using PluginResources.exceptions;
using PluginResources.helpers;
using PluginResources.views.customTickets.clashDetection;
using repoInterface;
using repoInterface.dataTypes.customTickets;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using System.Windows.Media;
using View = repoInterface.dataTypes.customTickets.View;

namespace PluginResources.viewModels.customTickets
{
    class CustomTicketsListViewModel : ViewModelBase, IModelView
    {
        private readonly StateManager stateManager;
        /// <summary>
        /// Keyed by template _id, which is matched against each ticket's type; it is filled inside
        /// the controller callback while LoadTemplates waits on its event.
        /// </summary>
        private readonly ConcurrentDictionary<string, CustomTicketTemplate> templateModels;
        /// <summary>
        /// Raw tickets from the last fetch; the clash window receives this same list instance.
        /// </summary>
        private readonly List<CustomTicket> customTicketModels;
        /// <summary>
        /// Every ticket with a known template, used for filtering and filter labels, while
        /// DisplayedTicketList holds only the subset that passes the filters.
        /// </summary>
        private readonly List<CustomTicketViewModel> fullTicketList;
        private RelayCommand returnToModelSelectCommand;
        private RelayCommand ticketDetailsCommand;
        private RelayCommand createTicketCommand;
        private RelayCommand refreshListCommand;
        private RelayCommand openClashWindow;
        private Namespace nameSpace;
        private CustomTicketViewModel selectedTicket;


        public CustomTicketsListViewModel(StateManager stateManager)
        {
            this.stateManager = stateManager;
            templateModels = new ConcurrentDictionary<string, CustomTicketTemplate>();
            customTicketModels = new List<CustomTicket>();
            fullTicketList = new List<CustomTicketViewModel>();
            // Runs whenever the filters change: the displayed list and pins are rebuilt first,
            // then the labels are recomputed from the full list.
            FilterManager = new PluginResources.helpers.customTicketFilter.TicketFilterManagerViewModel(() =>
            {
                UpdateDisplayedTicketList();
                UpdateFilterLabels();
            });
            DisplayedTicketList = new ObservableCollection<CustomTicketViewModel>();
        }

        /// <summary>
        /// Must precede every other use of this object, since loading, commands and pin updates all
        /// dereference nameSpace.Model.
        /// </summary>
        internal void SetData(Namespace nameSpace)
        {
            this.nameSpace = nameSpace;

            OnPropertyChanged(nameof(CanEditAndCreateTicket));
            OnPropertyChanged(nameof(CanImportFromClashes));

            // Templates must come first: TicketProjectionFilters and UpdateFullTicketList read
            // templateModels, and tickets whose template is not yet known would be dropped from
            // the list.
            LoadTemplates();
            LoadTickets();
        }

        #region BindingProperties

        public bool IsAnyItemDisplayed => DisplayedTicketList.Any();
        public ObservableCollection<CustomTicketViewModel> DisplayedTicketList { get; }
        /// <summary>
        /// Builds fresh TemplateViewModel objects, sorted by Name, on every read.
        /// </summary>
        public IEnumerable<TemplateViewModel> Templates =>
            templateModels.Values.Select(t => new TemplateViewModel(t)).OrderBy(t => t.Name);
        public PluginResources.helpers.customTicketFilter.TicketFilterManagerViewModel FilterManager { get; }
        public string Title => "Tickets";
        public bool DisplayBackButton => true;
        public bool CanLogOut => true;
        public System.Windows.Media.Brush BackgroundColor => Utility.GetResource<SolidColorBrush>("TertiaryLightest");
        /// <summary>
        /// False until a namespace with a model has been set.
        /// </summary>
        public bool CanEditAndCreateTicket => nameSpace?.Model?.CanCreateTicket() ?? false;
        public bool CanImportFromClashes => stateManager.InteractionManager.SupportsClashSync && CanEditAndCreateTicket;

        public CustomTicketViewModel SelectedTicket
        {
            get => selectedTicket;
            set
            {
                // The guard keeps a repeated assignment of the same ticket, such as a pin click on
                // the current ticket, from moving the viewpoint again.
                if (selectedTicket != value)
                {
                    selectedTicket = value;
                    OnPropertyChanged(nameof(SelectedTicket));
                    // Clears any highlighted pin first, so setting null leaves no pin selected.
                    stateManager.InteractionManager.SelectPin(null);

                    View view = selectedTicket?.ticket?.GetDefaultView();
                    // The camera moves only for a valid default view, and a failure is reported
                    // without stopping the pin selection below.
                    if (view != null && view.IsValid())
                    {
                        try
                        {
                            stateManager.InteractionManager.MoveViewpoint(view, nameSpace.Model.Units);
                        }
                        catch (RotatedClipException)
                        {
                            // A rotated clip box gets its own warning instead of the generic error
                            // message.
                            Utility.TriggerRotatedClipBoxWarning(stateManager.Host);
                        }
                        catch (Exception e)
                        {
                            Utility.ShowError(e.Message);
                        }
                    }
                    if (selectedTicket != null)
                    {
                        stateManager.InteractionManager.SelectPin(SelectedTicket.ticket._id);
                    }
                }
            }
        }


        //Commands
        public ICommand Back => returnToModelSelectCommand ?? (returnToModelSelectCommand = new RelayCommand(_ =>
        {
            // Selection is cleared first, and model select is entered only from the callback that
            // runs once every pin has been removed.
            SelectedTicket = null;
            stateManager.InteractionManager.RemoveAllPins(
                 () => stateManager.GoToModelSelect.Invoke(false)
            );
        }));
        public ICommand TicketDetailsCommand => ticketDetailsCommand ?? (ticketDetailsCommand = new RelayCommand(ticket => GoToTicketDetails(ticket as CustomTicketViewModel)));
        public ICommand CreateTicketCommand => createTicketCommand ?? (createTicketCommand = new RelayCommand(templateId => CreateTicket(templateId as string)));
        public ICommand OpenClashWindowCommand
        {
            get
            {
                return openClashWindow ?? (openClashWindow = new RelayCommand(c =>
                {
                    // Only one clash window is allowed at a time; invoking the command while it is
                    // open does nothing.
                    if (!ClashDetectionWindow.IsOpen)
                    {
                        // Only templates that have a module of type "clash" are offered for clash
                        // synchronisation.
                        List<CustomTicketTemplate> templatesWithClashModule = templateModels.Values
                        .Where(t => t.modules.Any(m => m.type == "clash")).ToList();

                        if (!templatesWithClashModule.Any())
                        {
                            Utility.ShowError("There are no templates that support clash synchronisation");
                            return;
                        }

                        // LoadTickets is passed as a callback so the window can reload this list
                        // after it syncs.
                        var window = new ClashDetectionWindow
                        {
                            DataContext = new clashDetection.ClashDetectionWindowViewModel(
                                nameSpace.Model,
                                stateManager,
                                templatesWithClashModule,
                                customTicketModels,
                                LoadTickets)
                        };
                        window.Show();
                    }
                }));
            }
        }
        public ICommand RefreshListCommand => refreshListCommand ?? (refreshListCommand = new RelayCommand(_ => LoadTickets()));
        #endregion

        private void LoadTemplates()
        {
            templateModels.Clear();
            // WaitOne below has no timeout, so the method returns only after the callback calls
            // Set, which it does on both the error and the success paths.
            ManualResetEvent templatesWait = new ManualResetEvent(false);

            stateManager.Controller.GetCustomTicketTemplatesInModel(nameSpace.Model, (templatesList, ex) =>
            {
                if (ex != null)
                {
                    Utility.ShowError("Failed to fetch ticket template list", "Server Error", ex);
                }
                else if (templatesList.Any())
                {
                    // TryAdd keeps the first template seen for a repeated _id.
                    templatesList.ForEach(e => templateModels.TryAdd(e._id, e));
                }
                templatesWait.Set();
            });

            templatesWait.WaitOne();
            templatesWait.Dispose();
            OnPropertyChanged(nameof(Templates));
        }

        /// <summary>
        /// Field projection sent with the ticket request: the fixed clash fields plus, for each
        /// template, the property that drives its conditional pin colour. A null first item adds
        /// the second as it is; otherwise the two are joined with a dot, so ("m", "p") gives "m.p".
        /// </summary>
        private string[] TicketProjectionFilters
        {
            get
            {
                List<string> filters = new List<string> {
                    "clash.GUID",
                    "clash.Status",
                    "clash.Approved by",
                    "clash.Approved at",
                    "clash.Assigned to",
                    "clash.Group",
                    "clash.Clash Point",
                    "clash.Distance (m)"
                };

                foreach (TemplateViewModel tViewModel in Templates)
                {
                    var conditionalColorProp = tViewModel.PinColorConditionalProperty;
                    if (conditionalColorProp != null)
                    {
                        if (conditionalColorProp.Item1 == null) { filters.Add(conditionalColorProp.Item2); }
                        else
                        {
                            filters.Add($"{conditionalColorProp.Item1}.{conditionalColorProp.Item2}");
                        }
                    }
                }
                return filters.ToArray();
            }
        }

        private void LoadTickets(Action onTicketsLoad = null)
        {
            stateManager.Controller.GetCustomTicketsInModel(
                nameSpace.Model,
                TicketProjectionFilters,
                "Created at",
                true,
                (tickets, ex) =>
                {
                    if (ex != null)
                    {
                        Utility.ShowError("Failed to fetch ticket list", "Server Error", ex);
                    }
                    else
                    {
                        // The list and the screen updates touch state the UI thread uses, so they
                        // are marshalled with BeginInvoke. onTicketsLoad runs only after the screen
                        // is rebuilt.
                        BeginInvoke(() =>
                        {
                            // The list is replaced as a whole on each load; UpdateScreen then
                            // rebuilds everything derived from it.
                            customTicketModels.Clear();
                            customTicketModels.AddRange(tickets);
                            UpdateScreen();
                            onTicketsLoad?.Invoke();
                        });
                    }
                });
        }

        /// <summary>
        /// The order matters: view models are built first, filters are rebuilt from them, and only
        /// then is the displayed list filtered.
        /// </summary>
        internal void UpdateScreen()
        {
            UpdateFullTicketList();
            FilterManager.UpdateFilters(fullTicketList, templateModels.Values);
            UpdateDisplayedTicketList();
        }

        public void UpdateFullTicketList()
        {
            fullTicketList.Clear();
            foreach (CustomTicket ticket in customTicketModels)
            {
                // Tickets whose type has no loaded template get no view model and never appear in
                // the list.
                if (templateModels.TryGetValue(ticket.type, out CustomTicketTemplate template))
                {
                    fullTicketList.Add(new CustomTicketViewModel(ticket, template));
                }
            }
        }

        internal void UpdateDisplayedTicketList()
        {
            DisplayedTicketList.Clear();

            List<PluginResources.dataStructures.AddPinRequest> pinsToAdd = new List<PluginResources.dataStructures.AddPinRequest>();
            
            // Each ticket passing the filters is listed, but only those whose default pin has
            // exactly three coordinates also get a pin.
            foreach (CustomTicketViewModel ticket in fullTicketList.Where(t => FilterManager.TicketSatisfiesFilters(t)).ToList())
            {
                DisplayedTicketList.Add(ticket);

                List<double> pin = ticket?.ticket.GetDefaultPin();
                if (pin?.Count == 3)
                {
                    // The template's conditional colour for this ticket is used when present;
                    // otherwise the "DefaultTicketPinColor" resource is used.
                    var conditionalColor = ticket.template.GetDefaultPinColor(ticket.ticket);
                    var color = conditionalColor != null ? Utility.ToColor(conditionalColor) :
                        Utility.GetResource<SolidColorBrush>("DefaultTicketPinColor").Color;

                    PluginResources.dataStructures.AddPinRequest pinRequest = new PluginResources.dataStructures.AddPinRequest
                    {
                        pinName = ticket.ticket._id,
                        position = pin,
                        color = color,
                        OnElementSelected = () =>
                        {
                            // Clicking the pin of a ticket that is not already selected opens its
                            // details, which also selects it.
                            if (SelectedTicket != ticket) { GoToTicketDetails(ticket); }
                        },
                        OnElementUnselected = () =>
                        {
                            // Deselecting the pin of the selected ticket clears the selection,
                            // which in turn clears the pin highlight through the setter.
                            if (SelectedTicket == ticket) { SelectedTicket = null; }
                        }
                    };
                    pinsToAdd.Add(pinRequest);
                }
            }

            // Every existing pin is removed before the new set is added; once they are added, the
            // selected ticket's pin is highlighted again, because the removal dropped it.
            stateManager.InteractionManager.RemoveAllPins(() => 
            {
                stateManager.InteractionManager.AddPins(pinsToAdd, 
                nameSpace.Model.Units, 
                () => {
                    if (SelectedTicket != null) { stateManager.InteractionManager.SelectPin(SelectedTicket.ticket._id); }});
            });
            
            // Bound visibility depends on this, so it is raised after every rebuild, including one
            // that leaves the list empty.
            OnPropertyChanged(nameof(IsAnyItemDisplayed));
        }

        internal void UpdateFilterLabels()
        {
            FilterManager.UpdateFilterLabels(fullTicketList);
        }

        internal void GoToTicketDetails(CustomTicketViewModel customTicket)
        {
            SelectedTicket = customTicket;
            // Selection is set before navigating so that the ticket's pin and viewpoint are
            // already updated.
            stateManager.GoToTicketDetails(nameSpace, customTicket);
        }

        internal void CreateTicket(string templateId)
        {
            // An unknown template id is ignored without any message.
            if (templateModels.TryGetValue(templateId, out CustomTicketTemplate template))
            {
                stateManager.GoToNewTicket(nameSpace, template);
            }
        }

        internal void NewTicketCreated(CustomTicket newTicket)
        {
            // Inserts at the front of the raw list on the UI thread; the view-model and displayed
            // lists change only at the next UpdateScreen.
            BeginInvoke(new System.Action(() =>
            {
                customTicketModels.Insert(0, newTicket);
            }));
        }
    }
}
