/*
 * Edits a three-coordinate point property of a ticket and keeps a matching pin in the host viewer
 * in step with it. Writing Value serialises the list to JSON, stores it, sends it and rebuilds the
 * pin, whose colour comes from the template's colour rules and is recomputed whenever the ticket
 * raises its update event. Dropping a pin goes through the interaction manager's PickPoint
 * callbacks, and pin selection in the viewer flows back into IsSelected.
 */
using PluginResources.dataStructures;
using PluginResources.helpers;
using repoInterface;
using repoInterface.dataTypes.customTickets;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;

namespace PluginResources.viewModels.customTickets.properties
{
    class CoordsPropertyViewModel : PropertyViewModel
    {
        /// <summary>
        /// Kept in a field so that the delegate attached to the ticket's event is this same
        /// instance.
        /// </summary>
        private TicketUpdateEventHandler OnTicketUpdated;
        private List<double> value;
        private ICommand removePinCommand;
        private ICommand dropPinCommand;
        private ICommand selectPinCommand;
        private bool isSelected;
        private SolidColorBrush iconColor;
        private string editInstruction = "";
        private bool isEditingMode;

        internal CoordsPropertyViewModel(
            TemplateProperty property,
            string moduleName,
            CustomTicket ticket,
            StateManager stateManager,
            Model model) : base(property, moduleName, ticket, stateManager, model)
        {
            // Runs before any value is loaded, so the UpdatePin it triggers only removes a pin.
            UpdateIconColor();
            OnTicketUpdated = (obj,args) =>
            {
                UpdateIconColor();
            };
            ticket.OnTicketUpdated += OnTicketUpdated;
        }

        /// <summary>
        /// Unique per property across sections; for example, section "a" and property "b" give
        /// "a_b".
        /// </summary>
        private string PinId => dataSectionName + "_" + templateProperty.name;

        public ICommand RemovePinCommand => removePinCommand ?? (removePinCommand = new RelayCommand(x =>
        {
            Value = null;
        }));

        private void UpdatePin()
        {
            // The pin is always removed and then re-added from the callback, so a change replaces
            // it rather than duplicating it; nothing is added without a three-coordinate value and
            // a colour.
            stateManager.InteractionManager.RemovePin(PinId,() => { 
                if(HasValue && IconColor != null)
                    {
                    var pinRequest = new AddPinRequest
                    {
                        pinName = PinId,
                        position = value,
                        OnElementSelected = () =>
                        {
                            IsSelected = true;
                        },
                        OnElementUnselected = () => 
                        {
                            IsSelected = false;
                        },
                        color = IconColor.Color
                    };
                    stateManager.InteractionManager.AddPins(new List<AddPinRequest> { pinRequest },
                        model.Units,
                        () =>
                        {
                            // Removing the pin dropped its highlight, so a selected property
                            // re-selects it once the pin is back.
                            if (IsSelected)
                            {
                                stateManager.InteractionManager.SelectPin(PinId);
                            }
                        });
                }
            });
        }

        public ICommand DropPinCommand => dropPinCommand ?? (dropPinCommand = new RelayCommand(x =>
        {
            IsEditMode = true;
            // Edit mode stays on until one of the later callbacks runs: the second ends it without
            // a value, and the third stores the picked point as well.
            stateManager.InteractionManager.PickPoint(
                model.Units,
                (instructions) =>
                {
                    EditInstruction = instructions;
                },
                () =>
                {
                    IsEditMode = false;
                    EditInstruction = "";
                },
                (point) =>
                {
                    Value = point;
                    IsEditMode = false;
                    EditInstruction = "";
                });
        }));

        public ICommand SelectPinCommand => selectPinCommand ?? (selectPinCommand = new RelayCommand(x => IsSelected = true));

        public List<double> Value
        {
            get => value;
            set
            {
                // The comparison is by reference, so a new list with the same coordinates still
                // counts as a change, and UpdatePin runs even when nothing changed.
                if (this.value != value)
                {
                    string jsonString = repoInterface.JSONHelper.SerializeJson(value);
                    UpdateTicketValue(jsonString);
                    SendUpdateRequest(jsonString);

                    // Clearing the point also clears the selection, both here and in the viewer.
                    if (value == null)
                    {
                        IsSelected = false;
                        stateManager.InteractionManager.SelectPin(null);
                    }

                    this.value = value;
                    OnPropertyChanged(nameof(Value));
                    OnPropertyChanged(nameof(HasValue));
                }
                
                UpdatePin();
            }
        }

        /// <summary>
        /// Only exactly three coordinates count; a list of two is treated as having no value.
        /// </summary>
        public override bool HasValue => value?.Count == 3;

        public bool IsSelected
        {
            get => isSelected;
            private set
            {
                if (isSelected != value)
                {
                    // Selection is refused without a point: requesting true when HasValue is false
                    // stores false.
                    isSelected = value && HasValue;
                    if (isSelected)
                    {
                        stateManager.InteractionManager.SelectPin(PinId);
                    }
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }

        public SolidColorBrush IconColor
        {
            get => iconColor;
            private set
            {
                if (iconColor != value)
                {
                    iconColor = value;
                    OnPropertyChanged(nameof(IconColor));
                    UpdatePin();
                }
            }
        }

        private void UpdateIconColor()
        {
            List<int> rgb = templateProperty.DetermineColour(ticket);
            if (rgb != null)
            {
                Color color = Utility.ToColor(rgb);
                // Colours are compared by text, so an identical colour keeps the current brush and
                // avoids a pin rebuild.
                if(color.ToString() != IconColor?.Color.ToString()) { 
                    IconColor = new SolidColorBrush(color);
                }
            } else
            {
                IconColor = Utility.GetResource<SolidColorBrush>("DefaultTicketPinColor");
            }
        }

        public bool IsHostSupported => stateManager.InteractionManager.SupportsPins;

        public bool IsEditMode
        {
            get => isEditingMode;
            private set
            {
                isEditingMode = value;
                OnPropertyChanged(nameof(IsEditMode));
            }
        }

        public string EditInstruction
        {
            get => editInstruction;
            private set
            {
                editInstruction = value;
                OnPropertyChanged(nameof(EditInstruction));
            }
        }

        public override void DeserializeValue()
        {
            // The backing fields are written directly to skip the setters, which would send an
            // update or touch the viewer. Clearing iconColor makes UpdateIconColor always assign a
            // new brush, so the pin is rebuilt for the loaded value.
            iconColor = null;
            string jsonString = GetTicketValue()?.ToString();
            if (jsonString != null)
            {
                value = JSONHelper.DeserializeJson<List<double>>(jsonString);
                // Starts selected only for a base property named "Pin", and only on hosts that
                // support pins.
                isSelected = IsHostSupported && IsBaseProperty && Name == "Pin";

                OnPropertyChanged(nameof(Value));
                OnPropertyChanged(nameof(HasValue));
                OnPropertyChanged(nameof(IsSelected));
            }
            UpdateIconColor();
        }
    }
}
