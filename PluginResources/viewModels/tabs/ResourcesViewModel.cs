/*
 * A tab that lists a ticket's resources, as files or web links, and lets the user open, download,
 * add and remove them. Entries are copied from the ticket into Resources on each SetState call,
 * while new rows are AddResourceEntry objects that stay local until saved. Saving and removing
 * call the server through stateManager.Controller with callbacks. On success the ticket, the list
 * and a generated history comment on Parent are updated inside BeginInvoke.
 */
using PluginResources.dataStructures;
using PluginResources.helpers;
using PluginResources.viewModels.helpers;
using repoInterface;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Input;

namespace PluginResources.viewModels.tabs
{
    class ResourcesViewModel : TabViewModel
    {
        /// <summary>
        /// Each command is created on first access and reused afterwards.
        /// </summary>
        private RelayCommand cmdGoToResource;
        private RelayCommand cmdSelectResourceFile;
        private RelayCommand cmdSaveResource;
        private RelayCommand cmdDeleteResource;
        private RelayCommand cmdAddResource;

        public ResourcesViewModel(StateManager stateManager) : base("Resources", stateManager)
        {
            Resources = new ObservableCollection<ResourceEntry>();
        }

        public ObservableCollection<ResourceEntry> Resources { get; }

        internal override void SetState(Ticket ticket, Namespace nameSpace)
        {
            base.SetState(ticket, nameSpace);
            // Runs after the base call has stored the new ticket, because UpdateResources reads
            // it.
            UpdateResources();
        }

        public ICommand GoToResource {
            get
            {
                return cmdGoToResource ?? (cmdGoToResource = new RelayCommand((x) =>
                {
                    // Only absolute http or https links are opened by the system; any entry that
                    // is not a link is treated as a stored file and downloaded.
                    var resource = x as ResourceEntry;
                    if (resource.IsLink)
                    {
                        bool validLink = Uri.TryCreate(resource.Link, UriKind.Absolute, out Uri linkUri)
                            && (linkUri.Scheme == Uri.UriSchemeHttp || linkUri.Scheme == Uri.UriSchemeHttps);
                        if (validLink)
                        {
                            Process.Start(linkUri.AbsoluteUri);
                        } else
                        {
                            Utility.ShowError("Link should be a url", "Validation Error");
                        }
                    } else
                    {
                        DownloadResourceFile(resource);
                    }
                }));
            }
        }
        public ICommand SelectResourceFile
        {
            get
            {
                return cmdSelectResourceFile ?? (cmdSelectResourceFile = new RelayCommand((x) =>
                {
                    // The parameter must be the pending row, and the chosen path is kept only when
                    // the dialog returns OK.
                    var resource = (AddResourceEntry)x;
                    var openFileDialog = new OpenFileDialog();
                    openFileDialog.Title = "Choose file to upload";
                    openFileDialog.Filter = "All files(*.*)|*.*";
                    if (openFileDialog.ShowDialog() == DialogResult.OK)
                    {
                        resource.ResourceLocation = openFileDialog.FileName;
                    }
                }));
            }
        }
        public ICommand SaveResource
        {
            get
            {
                return cmdSaveResource ?? (cmdSaveResource = new RelayCommand((x) =>
                {
                    var resource = (AddResourceEntry)x;
                    // Both name and location are required before any server call; on failure the
                    // row stays in the list.
                    if (string.IsNullOrEmpty(resource.Name) || string.IsNullOrEmpty(resource.ResourceLocation))
                    {
                        Utility.ShowError("Please fill the resource name and location before proceeding", "Validation Error");
                        return;
                    }
                    AttachResource(resource);
                }));
            }
        }
        public ICommand DeleteResource
        {
            get
            {
                return cmdDeleteResource ?? (cmdDeleteResource = new RelayCommand((x) =>
                {
                    // Pending rows are only dropped from the list, since nothing was sent for
                    // them. Saved entries go through RemoveResource, which asks first and then
                    // calls the server. Other parameter types are ignored.
                    switch (x)
                    {
                        case AddResourceEntry addResource:
                            Resources.Remove(addResource);
                            break;
                        case ResourceEntry resEntry:
                            RemoveResource(resEntry);
                            break;
                    }
                }));
            }
        }
        public ICommand AddResource
        {
            get
            {
                return cmdAddResource ?? (cmdAddResource = new RelayCommand((x) =>
                {
                    // The blank row is filled in place and then sent by SaveResource.
                    Resources.Add(new AddResourceEntry());
                }));
            }
        }
        /// <summary>
        /// Rebuilds the list in the ticket's order and discards any pending rows that were not
        /// saved.
        /// </summary>
        private void UpdateResources()
        {
            Resources.Clear();
            ticket.Resources.ForEach(res =>
            {
                Resources.Add(res);
            });
        }
        /// <summary>
        /// Asks the controller for the resource URL, requests its stream, and blocks the calling
        /// thread on the event until the callback runs.
        /// </summary>
        private void DownloadResourceFile(ResourceEntry resource)
        {
            string resUrl = stateManager.Controller.GetResourceURL(Namespace.Model, resource.ID);
            using (var waitLock = new ManualResetEvent(false))
            {
                Stream resourceStream = null;
                stateManager.Controller.GetBinaryStream(resUrl, (stream, ex) =>
                {
                    if (ex != null)
                    {
                        Utility.ShowError("Failed to download resource " + resource.Name, "Download Resource Failed", ex);
                    } else
                    {
                        resourceStream = stream;
                    }
                    // Set in both branches, so the wait ends after an error as well as after
                    // success.
                    waitLock.Set();
                });
                waitLock.WaitOne();

                // A failed download leaves the stream null, so no save dialog appears.
                if (resourceStream != null)
                {
                    // The stream is disposed whether or not the user picks a file; the suggested
                    // file name is the resource name.
                    using (resourceStream)
                    {
                        var saveFileDialog = new SaveFileDialog();
                        saveFileDialog.Title = "Saving resource file";
                        saveFileDialog.Filter = "All files(*.*)|*.*";
                        saveFileDialog.FileName = resource.Name;
                        if (saveFileDialog.ShowDialog() == DialogResult.OK)
                        {
                            using (var fileStream = File.Create(saveFileDialog.FileName))
                            {
                                resourceStream.CopyTo(fileStream);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Marks the row busy, sends it as a link or a file according to its ResourceType, and
        /// handles the reply in the callback below.
        /// </summary>
        private void AttachResource(AddResourceEntry newEntry)
        {
            // The reply belongs to this ticket, even if the tab shows another one by then.
            Ticket attachedTicket = ticket;
            Action<Resource, RepoWebClientException> addResourceCallBack = (res, ex) =>
            {
                if (ex != null)
                {
                    Utility.ShowError("Failed to attach a new resource '" + newEntry.Name + "'", "Resource Attachment Failed", ex);
                    // On failure the row keeps its input in the list and can be saved again.
                    newEntry.IsBusy = false;
                } else
                {
                    BeginInvoke(() =>
                    {
                        // Adding to the ticket comes before the check, so when the tab has moved
                        // on only the visible list is skipped.
                        ResourceEntry addedEntry = attachedTicket.AddResource(res);
                        if (attachedTicket != ticket) return;

                        // The server entry goes in at the pending row's position before that row
                        // is removed, so the list order is kept; without the row it goes last.
                        var index = Resources.IndexOf(newEntry);
                        Resources.Insert(index == -1 ? Resources.Count : index, addedEntry);
                        Resources.Remove(newEntry);
                        // The history comment records the added name under to, with the user
                        // returned by the server.
                        TicketComment generatedComment = GenerateComment(res.name, res.user, true);
                        Parent.AddComment(generatedComment);
                    });
                }
            };
            // Every path that sends no request clears IsBusy again: an invalid link, a missing
            // file or an unknown type.
            newEntry.IsBusy = true;
            switch (newEntry.ResourceType)
            {
                case ResourceType.Link:
                    AttachResourceLink(newEntry, addResourceCallBack);
                    break;
                case ResourceType.File:
                    AttachResourceFile(newEntry, addResourceCallBack);
                    break;
                default:
                    newEntry.IsBusy = false;
                    break;
            }
        }
        /// <summary>
        /// Applies the same http or https rule as GoToResource before sending the name and the
        /// address.
        /// </summary>
        private void AttachResourceLink(AddResourceEntry newResource, Action<Resource, RepoWebClientException> addResourceCallBack)
        {
            bool validLink = Uri.TryCreate(newResource.ResourceLocation, UriKind.Absolute, out Uri uriResult)
                && (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps);

            if (validLink)
            {
                stateManager.Controller.AttachResourceLink(Namespace.Model, ticket.ID, stateManager.PluginType, newResource.Name, newResource.ResourceLocation, addResourceCallBack);
            } else
            {
                Utility.ShowError("Link should be a url", "Validation Error");
                newResource.IsBusy = false;
            }
        }
        private void AttachResourceFile(AddResourceEntry newResource, Action<Resource, RepoWebClientException> addResourceCallBack)
        {
            // The path is checked locally before the controller is asked to upload it.
            if (File.Exists(newResource.ResourceLocation))
            {
                stateManager.Controller.AttachResourceFile(Namespace.Model, ticket.ID, stateManager.PluginType, newResource.Name, newResource.ResourceLocation, addResourceCallBack);
            } else
            {
                Utility.ShowError("Resource file not found ('" + newResource.ResourceLocation + "')", "Validation Error");
                newResource.IsBusy = false;
            }
        }
        /// <summary>
        /// Asks for confirmation and, if given, detaches the entry on the server. The _id in the
        /// reply picks the entry to remove from the ticket and from the list.
        /// </summary>
        private void RemoveResource(ResourceEntry resEntry)
        {
            bool remove = Utility.ShowConfirmation("Are you sure you want to remove '" + resEntry.Name + "'?", "Resource Removal Confirmation");
            if (remove)
            {
                stateManager.Controller.DetachResource(Namespace.Model, ticket.ID, resEntry.ID, stateManager.PluginType, (res, ex) =>
                {
                    if (ex != null)
                    {
                        Utility.ShowError("Failed to detach a resource '" + resEntry.Name + "'", "Resource Detachment Failed", ex);
                    } else
                    {
                        BeginInvoke(() =>
                        {
                            // Uses the ticket the tab holds at the moment the reply is handled.
                            ResourceEntry removedEntry = ticket.RemoveResourceById(res._id);

                            Resources.Remove(removedEntry);
                            TicketComment generatedComment = GenerateComment(res.name, res.user, false);
                            Parent.AddComment(generatedComment);
                        });
                    }
                });
            }
        }

        /// <summary>
        /// Builds a local history comment stamped with the current time in Unix milliseconds. An
        /// addition fills to and a removal fills from, so removing "plan.pdf" gives from "plan.pdf"
        /// and to null.
        /// </summary>
        private TicketComment GenerateComment(string resourceName, string user, bool isResourceAdded)
        {
            return new TicketComment
            {
                action = new CommentAction
                {
                    property = "resource",
                    to = isResourceAdded ? resourceName : null,
                    from = isResourceAdded ? null : resourceName,
                },
                created = DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                owner = user
            };
        }
    }
}
