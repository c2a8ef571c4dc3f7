/*
 * Viewpoint property whose ticket value is a View object holding camera, clipping planes, state
 * and a screenshot. The inherited image handling now writes the screenshot into View.screenshot.
 * Every change sends the whole View as JSON. An update first saves the current camera and planes,
 * then asks for a screenshot, whose arrival through Base64Data sends the request. DeserializeValue
 * parses the stored JSON into a View and swaps a screenshot id for base64 text once its bytes are
 * fetched.
 */
using PluginResources.exceptions;
using PluginResources.helpers;
using repoInterface;
using repoInterface.dataTypes.customTickets;
using System;
using System.Windows.Input;

namespace PluginResources.viewModels.customTickets.properties
{
    // --------------------------------------------------------------------------------------------------------------------

    public class ViewPropertyViewModel : ImagePropertyViewModel
    {
        // ----------------------------------------------------------------------------------------------------------------

        private ICommand goToViewpointCommand;
        private ICommand deleteViewpointCommand;
        private ICommand updateViewpointCommand;

        // ----------------------------------------------------------------------------------------------------------------

        internal ViewPropertyViewModel(TemplateProperty property, string moduleName, CustomTicket ticket, dataStructures.StateManager stateManager, Model model) : base(property, moduleName, ticket, stateManager, model)
        { }

        // ----------------------------------------------------------------------------------------------------------------

        public override string Base64Data
        {
            get
            { return View?.screenshot; }
            set
            {
                // The first screenshot on an empty property creates a blank View to hold it.
                SetValueIfNull();
                // The View is changed in place, without going through UpdateTicketValue.
                View.screenshot = value;
                SendUpdateRequest(JSONHelper.SerializeJson(View));
                OnPropertyChanged(nameof(IsEnabled));
            }
        }

        internal View View
        {
            get
            { return GetTicketValue() as View; }
            // Assigning goes through UpdateTicketValue, so null unsets the value.
            set
            {
                UpdateTicketValue(value);
            }
        }

        public bool HasViewpoint => View != null && View.IsValid();

        /// <summary>
        /// The property counts as set only when it has a valid viewpoint; a screenshot alone does
        /// not count. This feeds IsEnabled and the unset logic.
        /// </summary>
        public override bool HasValue => HasViewpoint;

        // ----------------------------------------------------------------------------------------------------------------

        private void SetValueIfNull()
        {
            if (View == null)
                View = new View();
        }

        // ----------------------------------------------------------------------------------------------------------------

        public ICommand GoToViewpointCommand => goToViewpointCommand ?? (goToViewpointCommand = new RelayCommand(x =>
        {
            // Without a valid viewpoint the command does nothing.
            if (HasViewpoint)
            {
                try
                {
                    stateManager.InteractionManager.MoveViewpoint(View, model.Units);
                }
                catch (RotatedClipException)
                {
                    // A rotated clipping box gets its own warning, and any other failure an error
                    // dialog.
                    Utility.TriggerRotatedClipBoxWarning(stateManager.Host);
                }
                catch (Exception e)
                {
                    Utility.ShowError(e.Message, "Application Error");
                }
            }
        }));

        public ICommand DeleteViewpointCommand => deleteViewpointCommand ?? (deleteViewpointCommand = new RelayCommand(x =>
        {
            // Deleting clears the camera, planes and state but keeps the screenshot, then sends
            // the reduced View.
            SetValueIfNull();
            View.camera = null;
            View.clippingPlanes = null;
            View.state = null;
            SendUpdateRequest(JSONHelper.SerializeJson(View));
            OnPropertyChanged(nameof(HasViewpoint));
            OnPropertyChanged(nameof(IsEnabled));
        }));

        public ICommand UpdateViewpointCommand => updateViewpointCommand ?? (updateViewpointCommand = new RelayCommand(x =>
        {
            // The request to the server goes out later, through Base64Data, once the screenshot
            // arrives; the screenshot is asked for once the new camera and planes are set.
            stateManager.InteractionManager.SaveViewPoint(model.Units, viewpoint =>
            {
                SetValueIfNull();
                var view = viewpoint.ToView();

                View.camera = view.camera;
                // Missing clipping planes are stored as an empty list rather than null.
                View.clippingPlanes = view.clippingPlanes ?? new System.Collections.Generic.List<Clip>();
                View.state = null;
                OnPropertyChanged(nameof(HasViewpoint));
                OnPropertyChanged(nameof(IsEnabled));
                CreateScreenshot();
            });
        }));

        // ----------------------------------------------------------------------------------------------------------------

        public override void DeserializeValue()
        {
            // Stored text that is null or fails to parse becomes an empty View, so View is never
            // null afterwards. The parsed object replaces the stored value through the View
            // setter.
            View = JSONHelper.DeserializeJson<View>(GetTicketValue()?.ToString()) ?? new View();

            // A screenshot string here is taken as a resource id to fetch.
            if (View.screenshot is string imageId)
                FetchImage(imageId, bytes =>
                {
                    BeginInvoke(() =>
                    {
                        Image = Utility.BytesToBitImage(bytes);
                        // The id is swapped for base64 text locally only, since no update request
                        // is sent.
                        View.screenshot = Convert.ToBase64String(bytes);
                    });
                });

            OnPropertyChanged(nameof(HasViewpoint));
        }

        // ----------------------------------------------------------------------------------------------------------------
    }

    // --------------------------------------------------------------------------------------------------------------------
}
