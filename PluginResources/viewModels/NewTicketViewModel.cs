/*
 * Base for "new ticket" pages. It holds the shared StateManager and the target Namespace, and
 * exposes fixed view flags plus commands for going back, saving, uploading an image and taking a
 * screenshot. Subclasses supply the title and tabs, reset their form in InitialiseData, build and
 * send the ticket in SubmitTicket, and decide how image data is stored in SetImageData. Setting a
 * non-null namespace triggers InitialiseData.
 */
using PluginResources.dataStructures;
using PluginResources.helpers;
using PluginResources.viewModels.tabs;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Web;
using System.Windows.Forms;
using System.Windows.Input;
using static PluginResources.dataStructures.StateManager;

namespace PluginResources.viewModels
{
    abstract class NewTicketViewModel : ViewModelBase
    {
        protected readonly StateManager stateManager;
        protected Namespace Namespace;

        public abstract string Title { get; }

        public ObservableCollection<TabViewModel> TabViewModels { get; protected set; }

        public NewTicketViewModel(StateManager stateManager)
        {
            this.stateManager = stateManager;
        }

        /// <summary>
        /// A null namespace is ignored, so the previous namespace and form contents stay as they
        /// were.
        /// </summary>
        internal void SetNamespace(Namespace ns)
        {
            if (ns != null)
            {
                Namespace = ns;
                InitialiseData();
            }
        }

        #region ViewProperties
        public string TicketTitle { get; set; }
        public bool IsNewTicket => true;
        public bool IsExistingTicket => false;
        public bool IsDescShown => true;
        public bool SubmittingTicket { get; set; }
        public bool DisplayBackButton => true;
        public bool CanLogOut => true;
        #endregion

        #region Commands
        protected abstract void InitialiseData();
        protected abstract void SubmitTicket();
        protected abstract void SetImageData(Tuple<string,byte[]> imgData);

        ICommand cmdBackToTicketList;
        /// <summary>
        /// Each command is created on first access and cached in its backing field.
        /// </summary>
        public ICommand Back => cmdBackToTicketList ?? (cmdBackToTicketList = new RelayCommand((x) =>
        {
            // Null asks the state manager to return to the ticket list without loading a new
            // namespace.
            stateManager.GoToTicketsList(null);
        }));

        ICommand cmdSaveTicket;
        public ICommand SaveTicket => cmdSaveTicket ?? (cmdSaveTicket = new RelayCommand((x) =>
        {
            SubmitTicket();
        },
        (x) =>
        {
            // Saving is allowed while the title isn't the empty string and no submit is running. A
            // null title still passes this check.
            return TicketTitle != string.Empty && !SubmittingTicket;
        }));

        ICommand cmdUploadImage;
        public ICommand UploadImage => cmdUploadImage ?? (cmdUploadImage = new RelayCommand((x) =>
        {
            var openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Image Files (*.png,*.jpeg,*.jpg,*.gif)|*.png;*.jpeg;*.jpg;*.gif";
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                // Files picked here are processed with different flags than screenshots, and the
                // result goes to the subclass's SetImageData.
                var imgData = Utility.ProcessImage(openFileDialog.FileName, true, true);
                SetImageData(imgData);
            }
        }));

        ICommand cmdCreateScreenshot;
        public ICommand CreateScreenShot => cmdCreateScreenshot ?? (cmdCreateScreenshot = new RelayCommand((x) =>
        {
            try
            {
                stateManager.InteractionManager.GetScreenshot(screenshotFileName =>
                {
                    SetImageData(Utility.ProcessImage(screenshotFileName, false, true));
                    // The screenshot file is only temporary and is deleted once its data has been
                    // processed.
                    File.Delete(screenshotFileName);
                });
            }
            catch (Exception e)
            {
                Utility.ShowError(e.Message, "Application Error");
            }
        }));
    }
    #endregion
}
