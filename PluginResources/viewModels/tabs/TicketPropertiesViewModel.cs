/*
 * The base view model for a ticket's properties tab. It binds description, assignee and due date
 * directly to the ticket's details and sends each change to the server through
 * UpdateTicketProperty, passing Parent.AddComment as the callback. It also manages the screenshot
 * and viewpoint: a new image comes from a file or a capture, goes through ProcessImage, and is
 * followed by a viewpoint update. Subclasses call UpdateJobs to fill the assignee choices and
 * FetchScreenshot to load the stored image.
 */
using PluginResources.dataStructures;
using PluginResources.helpers;
using PluginResources.viewModels.helpers;
using PluginResources.views;
using repoInterface;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace PluginResources.viewModels.tabs
{
    abstract class TicketPropertiesViewModel : TabViewModel
    {
        private RelayCommand cmdCreateScreenshot;
        private RelayCommand cmdRemoveScreenshot;
        private RelayCommand cmdSSDblClicked;
        private RelayCommand cmdUploadImage;
        private RelayCommand cmdUpdateViewpoint;

        /// <summary>
        /// JobList stays empty until UpdateJobs fills it.
        /// </summary>
        public TicketPropertiesViewModel(string name, StateManager stateManager) : base(name, stateManager)
        {
            JobList = new ObservableCollection<DataProperties>();
        }

        public ICommand UpdateViewpointCommand
        {
            get
            {
                return cmdUpdateViewpoint ?? (cmdUpdateViewpoint = new RelayCommand((x) =>
                {
                    // The new viewpoint first takes over the current screenshot, so declining a
                    // new capture still sends that screenshot unchanged.
                    stateManager.InteractionManager.SaveViewPoint(Namespace.Model.Units, async vp =>
                    {
                        vp.screenshot = ticket.TicketDetails.viewpoint.screenshot;
                        ticket.TicketDetails.viewpoint = vp;
                        if (Utility.ShowConfirmation($"Would you like to create a new screenshot?", "Save Screenshot?"))
                        {
                            // Waits one second after the confirmation box before asking for the
                            // capture.
                            await System.Threading.Tasks.Task.Delay(1000);
                            stateManager.InteractionManager.GetScreenshot(screenshotFilepath =>
                            {
                                // The capture is passed with false, so ProcessImage deletes its
                                // file; the viewpoint is sent only after the new image is stored.
                                ProcessImage(screenshotFilepath, false);
                                UpdateViewpoint();
                            });
                        } else
                        {
                            UpdateViewpoint();
                        }
                    });
                }, (x) => true));
            }
        }
        public ICommand UploadImageCommand
        {
            get
            {
                return cmdUploadImage ?? (cmdUploadImage = new RelayCommand((x) =>
                {
                    var openDialog = new System.Windows.Forms.OpenFileDialog();
                    openDialog.Filter = "Image Files (*.png,*.jpeg,*.jpg,*.gif)|*.png;*.jpeg;*.jpg;*.gif";
                    if (openDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        // Passing true leaves the user's own file in place; the viewpoint step
                        // follows once the image is stored.
                        this.ProcessImage(openDialog.FileName, true);
                        SaveViewpointAndUpdate();
                    }
                }, x => true));
            }
        }
        public ICommand CreateScreenshotCommand
        {
            get
            {
                return cmdCreateScreenshot ?? (cmdCreateScreenshot = new RelayCommand((x) =>
                {
                    try
                    {
                        // The catch handles errors thrown by the GetScreenshot call itself and
                        // shows them in a message.
                        stateManager.InteractionManager.GetScreenshot(screenshotFilePath =>
                        {
                            this.ProcessImage(screenshotFilePath, false);
                            SaveViewpointAndUpdate();
                        });
                    }
                    catch (Exception err)
                    {
                        Utility.ShowError(err.Message, "Application Error", null);
                    }
                }, x => true));
            }
        }
        public ICommand RemoveScreenshot
        {
            get
            {
                return cmdRemoveScreenshot ?? (cmdRemoveScreenshot = new RelayCommand((x) =>
                {

                }, x => false));
            }
        }
        public ICommand IssueScreenshotDoubleClick
        {
            get
            {
                return cmdSSDblClicked ?? (cmdSSDblClicked = new RelayCommand((x) =>
                {
                    // Nothing opens when the ticket has no screenshot.
                    ShowScreenShotPanel(ticket.Screenshot);
                })); ;
            }
        }

        public string Description
        {
            get
            {
                return ticket.TicketDetails.desc;
            }
            set
            {
                // Only a real change is stored, announced and sent, so setting the same text again
                // makes no server call.
                if (ticket.TicketDetails.desc != value)
                {
                    ticket.TicketDetails.desc = value;
                    OnPropertyChanged("Description");
                    ticket.TicketDetails.UpdateTicketProperty(stateManager, Namespace.Model, "desc", Description, Parent.AddComment);
                }
            }
        }

        public ObservableCollection<DataProperties> JobList { get; set; }

        public BitmapImage Screenshot => ticket.Screenshot;


        public bool HasOwnerPrivileges
        {
            get
            {
                // Admins always qualify. Other users need their namespace job to equal the
                // ticket's owner role and need comment permission in the model.
                return Namespace.Model.isAdmin || (Namespace.userJob == ticket.OwnerRole && Namespace.Model.CanCommentTicket());
            }
        }

        public virtual DataProperties CurrentAssigned
        {
            get
            {
                // First throws when no job matches, and the catch then adds the assigned value as
                // a new choice so the picker can show it. A job missing from the namespace list
                // therefore still appears, which means reading this property can change JobList.
                DataProperties dataProperty = null;
                string assigned = ticket.Assigned;
                try
                {
                    dataProperty = JobList.First(x => x.Value == assigned);
                } catch
                {
                    dataProperty = new DataProperties()
                    {
                        Value = assigned
                    };
                    JobList.Add(dataProperty);
                    OnPropertyChanged("JobList");
                }
                return dataProperty;
            }
            set
            {
                // Null is ignored, and a change is made only when the first assigned role differs
                // or no role is set. The whole role list is replaced by the single chosen role,
                // its colour is recomputed and the parent is refreshed.
                if (value != null && (ticket.TicketDetails.assigned_roles.Count == 0 || ticket.TicketDetails.assigned_roles[0] != value.Value))
                {
                    ticket.TicketDetails.assigned_roles = new List<string> { value.Value };
                    ticket.AssignedCol = Utility.DetermineJobColor(value.Value, Namespace.Jobs);
                    OnPropertyChanged("CurrentAssigned");
                    ticket.TicketDetails.UpdateTicketProperty(stateManager, Namespace.Model, "assigned_roles", ticket.TicketDetails.assigned_roles, Parent.AddComment);
                    Parent.Refresh();
                }
            }
        }
        public string DueDate
        {
            get
            {
                // A zero or negative timestamp shows as an empty box.
                return ticket.TicketDetails.due_date > 0 ? Utility.TimestampToString(ticket.TicketDetails.due_date) : "";
            }
            set
            {
                // The text must parse as a date and is stored as Unix milliseconds; a date equal
                // to the stored one sends nothing.
                var dueDate = DateTimeOffset.Parse(value);
                long timestamp = dueDate.ToUnixTimeMilliseconds();
                if (ticket.TicketDetails.due_date != timestamp)
                {
                    ticket.TicketDetails.due_date = timestamp;
                    OnPropertyChanged("DueDate");
                    ticket.TicketDetails.UpdateTicketProperty(stateManager, Namespace.Model, "due_date", timestamp, Parent.AddComment);
                }
            }
        }

        /// <summary>
        /// Stores the processed image on the ticket: Item1 goes in the viewpoint's screenshot
        /// field, and Item2 supplies the bytes and the thumbnail.
        /// </summary>
        private void ProcessImage(string imagePath, bool copyToTemp)
        {
            var imageInfo = Utility.ProcessImage(imagePath, copyToTemp);
            ticket.TicketDetails.viewpoint.screenshot = imageInfo.Item1;
            ticket.ScreenshotBytes = imageInfo.Item2;
            ticket.Thumbnail = Utility.BytesToBitImage(imageInfo.Item2);
            OnPropertyChanged("Screenshot");

            // Captures are passed with false, so their file is deleted once read; an image the
            // user chose is left in place.
            if (!copyToTemp)
            {
                File.Delete(imagePath);
            }
        }
        private void UpdateViewpoint()
        {
            // Sends the whole viewpoint, screenshot field included, as one property update.
            ticket.TicketDetails.UpdateTicketProperty(stateManager, Namespace.Model, "viewpoint", ticket.TicketDetails.viewpoint, Parent.AddComment);
        }

        private void SaveViewpointAndUpdate()
        {
            // On yes, a fresh viewpoint replaces the old one but keeps the screenshot just stored;
            // on no, the old viewpoint goes out with the new screenshot.
            if (Utility.ShowConfirmation("Would you like to update the viewpoint to your current position?", "Save Viewpoint?"))
            {
                stateManager.InteractionManager.SaveViewPoint(Namespace.Model.Units, vp =>
                {
                    vp.screenshot = ticket.TicketDetails.viewpoint.screenshot;
                    ticket.TicketDetails.viewpoint = vp;
                    UpdateViewpoint();
                });
            } else
            {
                UpdateViewpoint();
            }
        }

        internal override void SetState(Ticket ticket, Namespace nameSpace)
        {
            base.SetState(ticket, nameSpace);
            // Only Description and HasOwnerPrivileges are announced here; the other properties in
            // this class raise nothing on a ticket change.
            OnPropertyChanged("Description");
            OnPropertyChanged("HasOwnerPrivileges");
        }
        protected void FetchScreenshot()
        {
            // A null or empty screenshot field means there is nothing to fetch; otherwise the
            // field serves as the stream address.
            if (ticket.Viewpoint != null && ticket.Viewpoint.screenshot != null && ticket.Viewpoint.screenshot != "")
            {
                stateManager.Controller.GetBinaryStream(ticket.Viewpoint.screenshot, (stream, ex) =>
                {
                    if (ex != null)
                    {
                        Utility.ShowError("Failed to fetch screenshot", "Server Error", ex);
                    }
                    else if (stream != null)
                    {
                        // The bytes are read in the callback and the ticket is changed inside
                        // BeginInvoke. Afterwards the field holds the image as base64 instead of
                        // the address.
                        var imageBytes = Utility.StreamToBytes(stream);
                        BeginInvoke(() =>
                        {
                            ticket.Viewpoint.screenshot = Convert.ToBase64String(imageBytes);
                            ticket.ScreenshotBytes = imageBytes;
                            OnPropertyChanged("Screenshot");
                        });
                    }
                });
            }
        }

        protected void UpdateJobs()
        {
            // Each namespace job becomes a choice keyed by its _id, and an empty-valued Unassigned
            // choice always comes last, so two jobs give three entries.
            JobList.Clear();
            if (Namespace != null && Namespace.Jobs != null)
            {
                foreach (var job in Namespace.Jobs)
                {
                    JobList.Add(new DataProperties()
                    {
                        Value = job._id
                    });
                }
            }
            JobList.Add(new DataProperties() { Value = string.Empty, Label = "Unassigned" }); // add the unassigned option

            OnPropertyChanged("JobList");
        }
        private void ShowScreenShotPanel(BitmapImage ss)
        {
            if (ss != null)
            {
                ScreenshotPanel ssPanel = new ScreenshotPanel(ss);
                ssPanel.Show();
            }
        }
    }
}
