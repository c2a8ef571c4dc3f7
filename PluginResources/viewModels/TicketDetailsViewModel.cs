/*
 * Shows one ticket with its comments and lets the user comment on it, attach an image and jump to
 * saved viewpoints. SetTicket blocks until the server returns the ticket details. It then assigns
 * Namespace and Ticket, starts screenshot downloads, rebuilds the filtered Comments collection and
 * passes the ticket to each tab. SubmitComment saves the current viewpoint, attaches any chosen
 * image and sends the comment. The new comment is added through AddComment on the dispatcher,
 * which is also the callback the title editor hands to the server update.
 */
using PluginResources.dataStructures;
using PluginResources.exceptions;
using PluginResources.helpers;
using PluginResources.viewModels.helpers;
using PluginResources.viewModels.tabs;
using PluginResources.views;
using repoInterface;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PluginResources.viewModels
{
    /// <summary>
    /// Many getters read Ticket or Namespace.Model, so they need SetTicket to have run with
    /// non-null arguments.
    /// </summary>
    internal class TicketDetailsViewModel : ViewModelBase, IModelView
    {
        private readonly StateManager stateManager;
        private Comment selectedComment;
        private ICommand cmdBackToIssuesList;
        private ICommand cmdCommentDblClicked;
        private ICommand cmdToggleProps;
        private ICommand cmdSubmitComment;
        private ICommand cmdUploadImage;
        private ICommand cmdCreateScreenshot;
        private ICommand cmdRemoveCommentImg;
        private ICommand cmdToggleSysMessage;
        private ICommand cmdToggleUserComments;
        /// <summary>
        /// Starts as "" rather than null, because CanSendComment compares it with "".
        /// </summary>
        private string _newComment = "";

        /// <summary>
        /// Each tab gets this view model as its Parent before being added, and SetTicket later
        /// pushes the ticket to every tab.
        /// </summary>
        public TicketDetailsViewModel(StateManager stateManager, params TabViewModel[] tabs)
        {
            this.stateManager = stateManager;

            // Starting state: description panel open, user comments shown, system messages hidden,
            // nothing being submitted.
            IsDescShown = true;
            Comments = new ObservableCollection<Comment>();
            UserCommentsShown = true;
            SystemMessagesShown = false;
            SubmittingComment = false;

            TabViewModels = new ObservableCollection<TabViewModel>();
            foreach (var tabVM in tabs)
            {
                tabVM.Parent = this;
                TabViewModels.Add(tabVM);
            }
        }

        internal void SetTicket(Namespace ns, Ticket ticket)
        {
            // The comment box is reset even when ns or ticket is null; in that case Namespace and
            // Ticket keep their previous values.
            Comments.Clear();
            NewCommentText = "";
            OnPropertyChanged(nameof(NewCommentText));
            CommentImageBase64 = null;
            CommentImageThumbnail = null;
            OnPropertyChanged(nameof(CommentImageThumbnail));
            if (ns != null && ticket != null)
            {
                // Need ManualResetEventSlim to make this method synchronous
                // Needed to populate the ticket with correct info
                using (var waitLock = new ManualResetEventSlim(false))
                {
                    //fetch full ticket detail from server
                    stateManager.Controller.GetTicketDetails(ns.Model, ticket.ID, stateManager.PluginType,
                    (details, ex) =>
                    {
                        if (ex != null)
                            Utility.ShowError("Failed to fetch ticket details", "Server Error", ex);
                        // Details are assigned even on error, and Set is called in both cases so
                        // Wait below returns. Wait has no timeout, so the calling thread stays
                        // blocked until this callback runs.
                        ticket.TicketDetails = details;
                        waitLock.Set();
                    });
                    waitLock.Wait();
                }

                // Namespace and Ticket must be assigned before Title is raised, because Title
                // reads Namespace.Model.name and Ticket.
                Namespace = ns;
                Ticket = ticket;
                OnPropertyChanged(nameof(Title));

                // Screenshot downloads start here but finish later on their own callbacks, so the
                // list may appear before images arrive.
                InitialiseComments();
                UpdateCommentsDisplay();
                UpdateState();
            }
        }

        /// <summary>
        /// Updates the state of each viewmodel in the list of tabs.
        /// </summary>
        private void UpdateState()
        {
            // Each tab gets the same Ticket and Namespace.
            foreach (var tab in TabViewModels)
                tab.SetState(Ticket, Namespace);
        }

        /// <summary>
        /// Updates and Clears the comments list using from the currently stored Comments.
        /// </summary>
        private void UpdateCommentsDisplay()
        {
            // The visible list is rebuilt from Ticket.Comments each time. A comment is kept if it
            // is a system message while those are shown, or a user comment while those are shown.
            // A system message with SystemMessagesShown false is left out.
            Comments.Clear();
            Ticket.Comments.ForEach(comment =>
            {
                if ((comment.IsSystemMessage && SystemMessagesShown) || (comment.IsUserComment && UserCommentsShown))
                {
                    Comments.Add(comment);
                }
            });

            // HasComments is announced because it is derived from Comments and has no notification
            // of its own.
            OnPropertyChanged(nameof(Comments));
            OnPropertyChanged(nameof(HasComments));
        }

        /// <summary>
        /// UI Dispatched version of Ticket.AddComment() with updates state on completion.
        /// </summary>
        /// <param name="comment"></param>
        internal void AddComment(TicketComment comment)
        {
            if (comment != null)
            {
                // Ticket.AddComment turns the server comment into a Comment. Its screenshot
                // download starts even if the comment is filtered out.
                Comment newComment = Ticket.AddComment(comment);
                FetchCommentScreenshot(newComment);

                // The list is rebuilt only when the new comment passes the same filter as
                // UpdateCommentsDisplay.
                if ((newComment.IsSystemMessage && SystemMessagesShown) || (newComment.IsUserComment && UserCommentsShown))
                {
                    UpdateCommentsDisplay();
                }
            }
        }

        /// <summary>
        /// Changes the camera view to a saved viewpoint.
        /// </summary>
        /// <param name="vp"> Viewpoint object containing the camera setting.</param>
        private void MoveViewpoint(Viewpoint vp)
        {
            try
            {
                // The viewpoint is converted to a view and applied in the model's units.
                stateManager.InteractionManager.MoveViewpoint(vp.ToView(), Namespace.Model.Units);
            }
            catch (RotatedClipException)
            {
                Utility.TriggerRotatedClipBoxWarning(stateManager.Host);
            }
            catch (Exception e)
            {
                Utility.ShowError(e.Message, "Application Error", null);
            }
        }

        /// <summary>
        /// If the comment has a screenshot, fetch the bytestream
        /// which can then be later converted into an image.
        /// </summary>
        /// <param name="comment">The comment that might have a screenshot to fetch.</param>
        private void FetchCommentScreenshot(Comment comment)
        {
            // Null or empty URLs are skipped, so comments without a screenshot make no request.
            if (comment != null && comment.ScreenshotURL != null && comment.ScreenshotURL != "")
            {
                stateManager.Controller.GetBinaryStream(comment.ScreenshotURL, (stream, ex) =>
                {
                    if (ex != null)
                        Utility.ShowError("Failed to fetch screenshot", "Server Error", ex);
                    else if (stream != null)
                    {
                        // The stream is read into bytes on the callback's thread; only the
                        // assignment to the comment is sent through BeginInvoke.
                        var byteArray = Utility.StreamToBytes(stream);
                        BeginInvoke(() => comment.ScreenshotBytes = byteArray);
                    }
                });
            }
        }

        /// <summary>
        /// Fetch the comment screenshots on a seperate thread so it doesn't block the UI.
        /// </summary>
        private void InitialiseComments()
        {
            if (Ticket.Comments != null)
            {
                foreach (var comment in Ticket.Comments)
                {
                    FetchCommentScreenshot(comment);
                }
            }
        }

        /// <summary>
        /// Opens up a new window containing the screenshot.
        /// </summary>
        /// <param name="ss"></param>
        private void ShowScreenShotPanel(BitmapImage ss)
        {
            if (ss != null)
            {
                // Opens a separate window without blocking the comment list.
                var window = new ScreenshotPanel(ss);
                window.Show();
            }
        }

        private void SubmitComment()
        {
            try
            {
                // While true, SendClicked's CanExecute is false, which prevents a second
                // submission.
                SubmittingComment = true;

                // The current camera is saved as the comment's viewpoint, and the attached image
                // goes with it as its screenshot, which may be null.
                stateManager.InteractionManager.SaveViewPoint(Namespace.Model.Units, viewpoint =>
                {
                    viewpoint.screenshot = CommentImageBase64;
                    stateManager.Controller.SubmitComment(Namespace.Model, Ticket.ID, stateManager.PluginType, NewCommentText, viewpoint,
                        (newComment, ex) =>
                        {
                            if (ex != null)
                            {
                                // On failure the typed text and attached image are kept so the
                                // user can resend.
                                Utility.ShowError("Failed to submit a new comment", "Comment Submission Failed", ex);
                                SubmittingComment = false;
                            }
                            else
                            {
                                // On success the comment is added and the comment box cleared
                                // through BeginInvoke.
                                BeginInvoke(() =>
                                {
                                    AddComment(newComment);
                                    NewCommentText = "";
                                    CommentImageBase64 = null;
                                    CommentImageThumbnail = null;
                                    OnPropertyChanged(nameof(CommentImageThumbnail));
                                    SubmittingComment = false;
                                });
                            }
                        });
                });
            }
            catch (Exception e)
            {
                Utility.ShowError(e.Message, "Application Error", null);
            }
        }

        /// <summary>
        /// Re-announces values that depend on Ticket after it was changed from outside this view
        /// model.
        /// </summary>
        internal void Refresh()
        {
            OnPropertyChanged(nameof(AssignedCol));
            OnPropertyChanged(nameof(Ticket));
        }

        #region Properties

        public ObservableCollection<TabViewModel> TabViewModels { get; set; }
        private Namespace Namespace { get; set; }
        public Ticket Ticket { get; set; }


        #region ContentControl

        public string TicketTitle
        {
            get
            {
                return Ticket.TicketDetails.name;
            }
            set
            {
                var propName = "name";
                // The setter acts only on a change. It updates the local details and the UI first,
                // then sends the "name" property to the server with AddComment as the callback for
                // the comment that results.
                if (Ticket.TicketDetails.name != value)
                {
                    Ticket.TicketDetails.name = value;
                    OnPropertyChanged(nameof(TicketTitle));
                    Ticket.TicketDetails.UpdateTicketProperty(stateManager, Namespace.Model, propName,
                        TicketTitle, AddComment);
                }
            }
        }

        public string Title
        {
            get
            {
                // Shows the model name, a slash, and the Ticket formatted as a string.
                return string.Format("{0}/{1}", Namespace.Model.name, Ticket);
            }
        }
        public ObservableCollection<Comment> Comments { get; }
        public bool HasComments => Comments.Any();
        public Comment SelectedComment
        {
            get
            {
                return selectedComment;
            }

            set
            {
                // Selecting a comment with a viewpoint also moves the camera there; clearing the
                // selection does not move it.
                if (selectedComment != value)
                {
                    selectedComment = value;
                    OnPropertyChanged("SelectedComment");

                    if (selectedComment?.Viewpoint != null)
                        MoveViewpoint(selectedComment.Viewpoint);
                }
            }
        }

        public ICommand ToggleSystemMessages
        {
            // The flag is flipped before the list is rebuilt, so UpdateCommentsDisplay applies the
            // new filter.
            get { return cmdToggleSysMessage ?? (cmdToggleSysMessage = new RelayCommand(x => { SystemMessagesShown = !SystemMessagesShown; UpdateCommentsDisplay(); OnPropertyChanged(nameof(SystemMessagesShown)); })); }
        }

        public ICommand ToggleUserComments
        {
            get { return cmdToggleUserComments ?? (cmdToggleUserComments = new RelayCommand(x => { UserCommentsShown = !UserCommentsShown; UpdateCommentsDisplay(); OnPropertyChanged(nameof(UserCommentsShown)); })); }
        }

        public ICommand RemoveCommentImage
        {
            // Clears both the base64 payload sent with the comment and the thumbnail shown in the
            // UI.
            get { return cmdRemoveCommentImg ?? (cmdRemoveCommentImg = new RelayCommand(x => { CommentImageBase64 = null; CommentImageThumbnail = null; OnPropertyChanged(nameof(CommentImageThumbnail)); })); }
        }

        public ICommand UploadImage
        {
            // Opens a file picker limited to png, jpeg, jpg and gif. ProcessImage returns the
            // base64 payload as Item1 and thumbnail bytes as Item2. The command is enabled only
            // when the model allows commenting.
            get { return cmdUploadImage ?? (cmdUploadImage = new RelayCommand(x => { var ofd = new System.Windows.Forms.OpenFileDialog(); ofd.Filter = "Image Files (*.png,*.jpeg,*.jpg,*.gif)|*.png;*.jpeg;*.jpg;*.gif"; if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK) { var res = Utility.ProcessImage(ofd.FileName, true, true); CommentImageBase64 = res.Item1; CommentImageThumbnail = Utility.BytesToBitImage(res.Item2); OnPropertyChanged(nameof(CommentImageThumbnail)); } }, y => HasBasicEditRights)); }
        }

        public ICommand CreateScreenShot
        {
            // The interaction manager supplies the path of a screenshot file; it is processed like
            // an uploaded image and then deleted. A null path leaves the current attachment
            // unchanged.
            get { return cmdCreateScreenshot ?? (cmdCreateScreenshot = new RelayCommand(x => { try { stateManager.InteractionManager.GetScreenshot(screenshotFilePath => { if (screenshotFilePath != null) { var res = Utility.ProcessImage(screenshotFilePath, false, true); CommentImageBase64 = res.Item1; CommentImageThumbnail = Utility.BytesToBitImage(res.Item2); OnPropertyChanged(nameof(CommentImageThumbnail)); File.Delete(screenshotFilePath); } }); } catch (Exception e) { Utility.ShowError(e.Message, "Application Error", null); } }, y => HasBasicEditRights)); }
        }

        #endregion ContentControl


        #region Sidebar


        public ICommand ToggleProps
        {
            get
            {
                return cmdToggleProps ??
                      (cmdToggleProps = new RelayCommand(x =>
                      {
                          // ArrowSymbol is derived from IsDescShown, so both are announced after
                          // the flip.
                          IsDescShown = !IsDescShown;
                          OnPropertyChanged("ArrowSymbol");
                          OnPropertyChanged("IsDescShown");
                      }
                          ));
            }
        }

        public ICommand SendClicked
        {
            get
            {
                return cmdSubmitComment ??
                      (cmdSubmitComment = new RelayCommand(x =>
                      {
                          SubmitComment();
                      }, y => CanSendComment && !SubmittingComment
                          ));
            }
        }

        public ICommand CommentDoubleClicked
        {
            get
            {
                return cmdCommentDblClicked ??
                    (cmdCommentDblClicked = new RelayCommand(o =>
                    {
                        // Ignores parameters that are not Comments. Otherwise it selects the
                        // comment, which may move the camera, and opens its screenshot if it has
                        // one.
                        if(o is Comment comment)
                        {
                            SelectedComment = comment;
                            ShowScreenShotPanel(comment.Screenshot);
                        }
                    }
                    ));
            }
        }

        #endregion Sidebar


        #region ContentPage

        public ICommand Back
        {
            get
            {
                // Goes back to the ticket list, passing null.
                return cmdBackToIssuesList ??
                    (cmdBackToIssuesList = new RelayCommand(x => stateManager.GoToTicketsList(null)));
            }
        }

        public string AssignedCol => Ticket.AssignedCol;

        public bool IsDescShown { get; set; }
        public string ArrowSymbol
        {
            get
            {
                // Picks one of two glyph strings depending on whether the description is shown.
                if (!IsDescShown)
                    return "\uf107";
                else
                    return "\uf106";
            }
        }

        public string NewCommentText
        {
            get
            {
                return _newComment;
            }
            set
            {
                // CanSendComment depends on this text, so it is announced together with it.
                if (_newComment != value)
                {
                    _newComment = value;
                    OnPropertyChanged("NewCommentText");
                    OnPropertyChanged("CanSendComment");
                }
            }
        }
        /// <summary>
        /// Needs non-empty text or an attached image, plus commenting rights. Text "" with no image
        /// gives false, while a single space counts as text.
        /// </summary>
        public bool CanSendComment => ((_newComment != "" || CommentImageBase64 != null) && Namespace.Model.CanCommentTicket());
        /// <summary>
        /// These auto-properties raise no notifications themselves; callers such as SubmitComment
        /// announce CommentImageThumbnail after setting it.
        /// </summary>
        public string CommentImageBase64 { get; set; }
        public BitmapImage CommentImageThumbnail { get; set; }
        public bool UserCommentsShown { get; set; }
        public bool SystemMessagesShown { get; set; }
        public bool SubmittingComment { get; set; }

        #endregion ContentPage

        #region IModelView
        /// <summary>
        /// These IModelView values are fixed for an existing ticket; HasBasicEditRights depends on
        /// the model's comment permission.
        /// </summary>
        public bool IsNewTicket => false;
        public bool IsExistingTicket => true;
        public bool DisplayBackButton => true;
        public bool HasBasicEditRights => Namespace.Model.CanCommentTicket();
        public bool CanLogOut => true;
        public Brush BackgroundColor => Utility.GetResource<SolidColorBrush>("TertiaryLightest");
        #endregion IModelView
        #endregion Properties
    }
}
