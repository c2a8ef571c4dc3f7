/*
 * Edits a ticket property whose value is an image, with Image holding the decoded bitmap for
 * display. When a ticket is loaded, the stored string is a resource id. DeserializeValue fetches
 * the bytes from the server and, through BeginInvoke, shows them and replaces the id in the ticket
 * with base64 text, without sending an update. The screenshot and upload commands both pass a file
 * through Utility.ProcessImage. They show the returned bytes and assign the returned string to
 * Base64Data, whose setter writes it into the ticket and sends it to the server.
 */
using PluginResources.helpers;
using repoInterface;
using repoInterface.dataTypes.customTickets;
using System;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Utility = PluginResources.Utility;

namespace PluginResources.viewModels.customTickets.properties
{
    // --------------------------------------------------------------------------------------------------------------------

    public class ImagePropertyViewModel : PropertyViewModel
    {
        // ----------------------------------------------------------------------------------------------------------------

        private BitmapImage image;
        /// <summary>
        /// Each command is created on its first read and then reused.
        /// </summary>
        private ICommand createScreenshotCommand;
        private ICommand uploadImageCommand;
        private ICommand deleteImageCommand;

        // ----------------------------------------------------------------------------------------------------------------

        internal ImagePropertyViewModel(TemplateProperty property, string moduleName, CustomTicket ticket, dataStructures.StateManager stateManager, Model model) : base(property, moduleName, ticket, stateManager, model)
        { }

        // ----------------------------------------------------------------------------------------------------------------

        public BitmapImage Image
        {
            get
            { return image; }
            set
            {
                // HasImage is derived from Image, so both are raised together.
                if (image != value)
                {
                    image = value;
                    OnPropertyChanged(nameof(Image));
                    OnPropertyChanged(nameof(HasImage));
                }
            }
        }

        /// <summary>
        /// Virtual so that ViewPropertyViewModel can store the screenshot inside its View object
        /// instead of as the property value itself.
        /// </summary>
        public virtual string Base64Data
        {
            get
            { return GetTicketValue()?.ToString(); }
            set
            {
                // The local ticket is updated first, then the server request goes out. For a
                // ticket with no id yet, SendUpdateRequest sends nothing, and the value only lives
                // in the local ticket.
                UpdateTicketValue(value);
                SendUpdateRequest(value);
            }
        }

        public bool HasImage => Image != null;

        // ----------------------------------------------------------------------------------------------------------------

        public ICommand CreateScreenshotCommand => createScreenshotCommand ?? (createScreenshotCommand = new RelayCommand(x =>
        {
            CreateScreenshot();
        }));

        public ICommand UploadImageCommand => uploadImageCommand ?? (uploadImageCommand = new RelayCommand(x =>
        {
            OpenFileDialog fileDialog = new OpenFileDialog()
            {
                Filter = "Image Files (*.png,*.jpeg,*.jpg,*.gif)|*.png;*.jpeg;*.jpg;*.gif"
            };

            // Cancelling the dialog leaves the current image and value untouched.
            if (fileDialog.ShowDialog() != DialogResult.OK) return;

            // Item2 holds the image bytes for display and Item1 the string stored in the ticket.
            var bytes = Utility.ProcessImage(fileDialog.FileName, true);
            Image = Utility.BytesToBitImage(bytes.Item2);
            Base64Data = bytes.Item1;
        }));

        public ICommand DeleteImageCommand => deleteImageCommand ?? (deleteImageCommand = new RelayCommand(x =>
        {
            // Assigning null makes UpdateTicketValue unset the value and sends null to the server.
            Image = null;
            Base64Data = null;
        }));

        // ----------------------------------------------------------------------------------------------------------------

        protected void CreateScreenshot()
        {
            try
            {
                // The callback gets the path of the captured file and handles it the same way an
                // uploaded file is handled. Exceptions caught here are shown in an error dialog
                // instead of propagating.
                stateManager.InteractionManager.GetScreenshot(screenshotFilePath =>
                {
                    var bytes = Utility.ProcessImage(screenshotFilePath);
                    Image = Utility.BytesToBitImage(bytes.Item2);
                    Base64Data = bytes.Item1;
                });
            }
            catch (Exception e)
            {
                Utility.ShowError(e.Message, "Application Error");
            }
        }

        // ----------------------------------------------------------------------------------------------------------------

        public override void DeserializeValue()
        {
            // Only a string value is treated as an image resource id to fetch; any other value
            // leaves the image empty.
            if (GetTicketValue() is string imageId)
                FetchImage(imageId, bytes =>
                {
                    BeginInvoke(() =>
                    {
                        Image = Utility.BytesToBitImage(bytes);
                        // The id in the ticket is swapped for base64 text of the fetched bytes
                        // locally only, since no update request is sent.
                        UpdateTicketValue(Convert.ToBase64String(bytes));
                    });
                });
        }

        // ----------------------------------------------------------------------------------------------------------------

        protected void FetchImage(string imageId, Action<byte[]> callback)
        {
            // The callback gets either a stream or an exception. With a stream the bytes go to the
            // caller's callback, with an exception an error is shown, and when both are null
            // nothing happens.
            stateManager.Controller.GetCustomTicketResource(model, ticket._id, imageId, (stream, ex) =>
            {
                if (stream != null)
                {
                    var bytes = Utility.StreamToBytes(stream);
                    callback(bytes);
                }
                else if (ex != null)
                {
                    Utility.ShowError("Failed to fetch ticket resource", "Server Error", ex);
                }
            });
        }

        // ----------------------------------------------------------------------------------------------------------------
    }

    // --------------------------------------------------------------------------------------------------------------------
}
