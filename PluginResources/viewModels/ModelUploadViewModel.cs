/*
 * Drives the page that exports the open model and uploads it to the server as a new revision. The
 * constructor subscribes to display-style and active-document events and sets up level of detail,
 * textures and the 2D view list, then overlays cached settings. Init(model) clears the fields and
 * asks the controller for model settings and revisions; both callbacks go through BeginInvoke and
 * then raise change notifications. UploadCommand exports to a temporary .bim file, uploads it from
 * the export's completion callback, deletes it and re-fetches revisions. Uploading is mirrored
 * into InteractionManager.IsExporting, so ExportingExternal can spot exports started elsewhere.
 */
using PluginResources.dataStructures;
using PluginResources.helpers;
using repoInterface;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace PluginResources.viewModels
{
    /// <summary>
    /// IDataErrorInfo lets WPF bindings ask the indexer below whether NewRevisionName is valid.
    /// </summary>
    internal class ModelUploadViewModel : ViewModelBase, IModelView, IDataErrorInfo
    {
        /// <summary>
        /// Accepts 1 to 20 characters, each an ASCII letter, digit or underscore: "rev_01" matches,
        /// but "rev-01", "my rev" and any 21-character name do not.
        /// </summary>
        private readonly Regex revNameRegex = new Regex("^[a-zA-Z0-9_]{1,20}$");
        private readonly StateManager stateManager;

        private Model model;
        private ICommand cmdReturnToModelSelect;
        private ICommand cmdUpload;
        private ICommand cmdCancelUpload;
        /// <summary>
        /// True only from a successful export until the upload callback runs. CanCancel reads it so
        /// Cancel is disabled while the file is on its way to the server.
        /// </summary>
        private bool isSendingFileToServer;
        private bool isProgressBarVisible;
        /// <summary>
        /// Backing field for Uploading; write it only through that setter so the back button,
        /// log-out and IsExporting flags stay in step.
        /// </summary>
        private bool uploading;
        private Utility.LevelOfDetail levelOfDetail;
        private bool exportTextures;
        private bool canExportTextures;

        /// <summary>
        /// Both flags are set to the opposite of Uploading by its setter, so navigation away is
        /// blocked during an upload.
        /// </summary>
        public bool DisplayBackButton { get; private set; } = true;
        public bool CanLogOut { get; private set; } = true;

        internal ModelUploadViewModel(StateManager stateManager)

        {
            // Must be assigned before the event hookups and InstantiateData, which all read
            // stateManager.
            this.stateManager = stateManager;

            // Add event handler to update the list of exportable elements when the display style changes
            stateManager.InteractionManager.DisplayStyleChanged -= OnDisplayStyleChanged;
            stateManager.InteractionManager.DisplayStyleChanged += OnDisplayStyleChanged;

            // Add event handler to update the list of exportable views when the active document changes
            stateManager.InteractionManager.ActiveDocumentChanged -= OnActiveDocumentChanged;
            stateManager.InteractionManager.ActiveDocumentChanged += OnActiveDocumentChanged;

            InstantiateData();
        }

        private void InstantiateData()
        {
            // SupportsLevelOfDetail and Exportable2DViews must both exist before
            // RestoreCachedSettings runs, because it checks each of them before reading cached
            // values.
            SupportsLevelOfDetail = stateManager.InteractionManager.SupportsLevelOfDetail;
            LevelOfDetail = Utility.DefaultLevelOfDetail;
            CanExportTextures = stateManager.InteractionManager.CanExportTextures;

            // The list view model gets GetExportable2DViews as a callback, so it can load or
            // reload items itself when asked.
            Exportable2DViews = new Exportable2DViewsListViewModel(this.GetExportable2DViews)
            {
                Prompt = "2D Annotations",
                IsHidden = !stateManager.InteractionManager.CanExport2DViews
            };

            // Cached values overwrite the defaults assigned above.
            RestoreCachedSettings();
        }

        public string ModelId { get; set; }
        public string ModelName { get; set; }
        public string Type { get; set; }
        public string Units { get; set; }
        public string RevisionsCount { get; set; }
        public string LastRevisionName { get; set; }
        public string LastRevisionAuthor { get; set; }
        public string LastRevisionTime { get; set; }
        public IEnumerable<ModelRevision> Revisions { get; set; }
        public string NewRevisionName { get; set; }

        public string NewRevisionDescription { get; set; }

        /// <summary>
        /// Reads the model's permission, so Init must have set model before this is evaluated.
        /// </summary>
        public bool CanUploadFile => model.CanUploadFile();

        public bool IsProgressBarVisible
        {
            // The stored flag is masked while an export started outside this view is running, so
            // the bar only shows for this view's own upload.
            get => isProgressBarVisible && !ExportingExternal;
            set
            {
                if (isProgressBarVisible != value)
                {
                    isProgressBarVisible = value;
                    OnPropertyChanged(nameof(IsProgressBarVisible));
                }
            }
        }

        /// <summary>
        /// Auto-property with no notification of its own; UpdateProgress raises the change after
        /// setting it.
        /// </summary>
        public double ProgressValue { get; set; }

        public string ProgressMessage { get; set; }

        /// <summary>
        /// Attempts to restore cached settings, only checks against values if
        /// they are exportable
        /// </summary>
        private void RestoreCachedSettings()
        {
            // Cached values are applied only when the settings store holds a value under the
            // plugin's name; each setting is then read under its own key.
            if (stateManager.SettingsManager.ValueExists(Utility.GetPluginName(stateManager.Host)))
            {
                // Restore LoD
                if (SupportsLevelOfDetail) {
                    // -1 is the fallback for "not stored" and leaves the default from
                    // InstantiateData. Any other stored integer is cast straight to the enum.
                    int levelOfDetailInt = stateManager.SettingsManager.GetIntValue("UploadLevelOfDetail", -1);
                    if(levelOfDetailInt != -1)
                    {
                        LevelOfDetail = (Utility.LevelOfDetail)levelOfDetailInt;
                    }
                }
                
                // Restore Exportable2DViews
                if(Exportable2DViews.IsEnabled)
                {
                    // Defaults to false, so the 2D view list stays collapsed when nothing was
                    // stored.
                    bool show2DViewsFlag = stateManager.SettingsManager.GetBoolValue("UploadShowExportable2DViews", false);
                    Exportable2DViews.ShowItems = show2DViewsFlag;
                }
            }
        }

        /// <summary>
        /// Saves cached settings, only if supported
        /// </summary>
        private void StoreCachedSettings()
        {
            // Store LoD
            if (SupportsLevelOfDetail)
            {
                // The enum is stored as an int under the same key RestoreCachedSettings reads.
                stateManager.SettingsManager.SetIntValue("UploadLevelOfDetail", (int) LevelOfDetail);
            }

            // Store Exportable2DViews
            if (Exportable2DViews.IsEnabled)
            {
                stateManager.SettingsManager.SetBoolValue("UploadShowExportable2DViews", Exportable2DViews.ShowItems);
            }
        }

        #region Commands

        /// <summary>
        /// Initialises only once.
        /// Changes CanExecute depending on whether it is possible to upload or if the file already exists
        /// </summary>
        public ICommand CancelUploadCommand
        {
            get
            {
                // Built on first access and reused for every later read.
                if (cmdCancelUpload == null)
                {
                    cmdCancelUpload = new RelayCommand(p => { CancelUpload(); },
                            o => { return CanCancel(); });
                }
                return cmdCancelUpload;
            }
        }

        public ICommand UploadCommand
        {
            get
            {
                // Created once on first read; later reads return the same command.
                return cmdUpload ??
                    (cmdUpload = new RelayCommand(p => { UploadModel(); },
                            o => { return CanExecuteExport(); }
                            ));
            }
        }

        /// <summary>
        /// Each time the command's CanExecute is evaluated, this also raises change notifications.
        /// That keeps CanUploadFile, ExportingExternal and IsProgressBarVisible current in the UI,
        /// since ExportingExternal depends on InteractionManager.IsExporting and nothing else
        /// notifies about it.
        /// </summary>
        private bool CanExecuteExport()
        {
            OnPropertyChanged(nameof(CanUploadFile));
            OnPropertyChanged(nameof(ExportingExternal));
            OnPropertyChanged(nameof(IsProgressBarVisible));

            // Upload is allowed only when the model permits it, this view is not uploading and no
            // outside export is running.
            return CanUploadFile && !Uploading && !ExportingExternal;
        }

        private bool CanCancel()
        {
            OnPropertyChanged(nameof(ShowUploadButton));
            OnPropertyChanged(nameof(ShowCancelButton));
            // Cancel is allowed only during the export phase of this view's own upload. Once the
            // file is being sent, CancelUpload could no longer stop it.
            return Uploading && !isSendingFileToServer && !ExportingExternal;
        }

        private void UploadModel()
        {
            // The Uploading setter also sets InteractionManager.IsExporting, so ExportingExternal
            // stays false for this view's own export.
            Uploading = true;
            IsProgressBarVisible = true;
            UpdateMessage("Processing");

            var tempPath = Path.GetTempPath();
            // The path is the temp directory (Path.GetTempPath ends with a separator), then
            // ModelId, "_", the day, month and two-digit year without leading zeros, and ".bim".
            // Two uploads of the same model on the same day therefore reuse one path.
            string file = string.Format("{0}{1}_{2:d-M-yy}.bim", tempPath, ModelId, DateTime.Now);

            var exportOptions = new ExportOptions
            {
                DestPath = file,
                Units = model.Units,
                LevelOfDetail = LevelOfDetail,
                ExportTextures = ExportTextures
            };

            // Selected 2D views are added only when the list is expanded and has entries;
            // otherwise the export carries none.
            if (Exportable2DViews.ShowItems && Exportable2DViews.Value.Any())
            {
                exportOptions.Exportable2DViews.AddRange(Exportable2DViews.Value.Select(e => e.Element));
            }

            try
            {
                // Write to file
                stateManager.InteractionManager.ExportToFile(exportOptions, UpdateProgress, UpdateMessage, (exportResults, ex) =>
                {
                    // On export failure the bar stays visible with the failure message and zero
                    // progress, and clearing Uploading re-enables Upload.
                    if (ex != null)
                    {
                        Utility.ShowError("Failed to export model", "Export Failed", ex);
                        UpdateMessage("Failed: " + ex.Message);
                        UpdateProgress(0);
                        Uploading = false;
                    }
                    else
                    {
                        // Upload to server
                        isSendingFileToServer = true;
                        CommandManager.InvalidateRequerySuggested();
                        UpdateMessage("Uploading the model");

                        stateManager.Controller.UploadModelRevision(model, file, NewRevisionName, NewRevisionDescription,
                            delegate (object response, RepoWebClientException exception)
                            {
                                var msg = "Done";
                                var progress = 1f;

                                // The temporary file is deleted whether the upload succeeded or
                                // failed, before the exception is checked.
                                File.Delete(file);
                                Uploading = false;
                                isSendingFileToServer = false;
                                if (exception != null)
                                {
                                    Utility.ShowError("Failed to upload model", "Upload Failed", exception);
                                    msg = "Failed: " + exception.Message;
                                    progress = 0;
                                }
                                else
                                {
                                    // The completion dialog runs through BeginInvoke. It adds the
                                    // unsupported-type summary only when the export reported at
                                    // least one skipped entity.
                                    BeginInvoke(delegate
                                    {
                                        var message = "The upload has been completed successfully";

                                        if (exportResults?.SkippedEntities > 0)
                                        {
                                            message += "\n\n" + exportResults.GetUnsupportedTypeSummary();
                                        }

                                        Utility.ShowMessage(message, "Upload Completed");
                                    });
                                    // Re-fetching revisions makes the tag just uploaded count in
                                    // the duplicate-name check of the validation indexer.
                                    GetRevisionsInfo();
                                }
                                // Progress ends at 1 with "Done" on success, or at 0 with the
                                // failure message.
                                UpdateProgress(progress);
                                UpdateMessage(msg);
                            });
                    }
                });

                // store settings for later
                StoreCachedSettings();
            }
            catch (Exception e)
            {
                // Covers exceptions thrown by the ExportToFile call itself; resetting Uploading
                // re-enables the Upload button.
                Utility.ShowError(e.Message, "Application Error", null);
                Uploading = false;
            }
        }

        private void CancelUpload()
        {
            // Only the export can be cancelled here; CanCancel turns the command off once the
            // server upload has begun.
            stateManager.InteractionManager.CancelExport();
        }

        #endregion Commands

        /// <summary>
        /// Refreshes properties regarding revision information.
        /// Showing the new revision name and description as blank.
        /// </summary>
        private void GetRevisionsInfo()
        {
            // Both fields are blanked so the next revision starts from empty inputs.
            NewRevisionName = null;
            NewRevisionDescription = null;
            OnPropertyChanged(nameof(NewRevisionDescription));
            OnPropertyChanged(nameof(NewRevisionName));

            stateManager.Controller.GetModelRevisions(model, RevisionsReadyCallback);
        }

        private void UpdateMessage(string message)
        {
            // The progress and message callbacks passed to ExportToFile arrive here, and the
            // property update goes through InvokeBackground.
            InvokeBackground(delegate
            {
                ProgressMessage = message;
                OnPropertyChanged(nameof(ProgressMessage));
            });
        }

        private void UpdateProgress(float progress)
        {
            InvokeBackground(delegate
            {
                ProgressValue = progress;
                OnPropertyChanged(nameof(ProgressValue));
            });
        }


        /// <summary>
        /// Initialises the ViewModel, setting the fields to empty.
        /// Fetches basic model settings from the server once they are ready.
        /// </summary>
        /// <param name="model"> Information regarding the model. </param>
        internal void Init(Model model)
        {
            // Clearing comes first, so values from the previously shown model disappear before the
            // two server requests start. Each request completes independently through its own
            // callback.
            ClearFields();
            this.model = model;

            stateManager.Controller.GetModelSettings(model, ModelSettingsReadyCallback);
            stateManager.Controller.GetModelRevisions(model, RevisionsReadyCallback);
        }

        /// <summary>
        /// UI Thread dispatched onto callback for model revisions.
        /// </summary>
        /// <param name="revisions"></param>
        /// <param name="ex"></param>
        private void RevisionsReadyCallback(ModelRevision[] revisions, RepoWebClientException ex)
        {
            // Server callbacks are moved onto the dispatcher before any bound property changes. On
            // error, the values blanked by Init stay blank.
            BeginInvoke(delegate
            {
                if (ex != null)
                {
                    Utility.ShowError("Failed to fetch model revisions", "Server Error", ex);
                }
                else
                {
                    Revisions = revisions;
                    // The first element is treated as the latest revision, so this relies on the
                    // order the server returns.
                    var firstRevision = revisions.FirstOrDefault();
                    if (firstRevision != null)
                    {
                        // An empty or null tag is shown as "(no name)".
                        LastRevisionName = string.IsNullOrEmpty(firstRevision.tag) ? "(no name)" : firstRevision.tag;
                        LastRevisionAuthor = firstRevision.author;
                        // The array is non-empty in this branch, so this equals revisions.Length;
                        // three revisions give "3".
                        RevisionsCount = revisions.DefaultIfEmpty().Count().ToString();
                        LastRevisionTime = Utility.TimestampToString(firstRevision.timestamp, true);
                    }
                    else
                    {
                        LastRevisionName = string.Empty;
                        LastRevisionAuthor = string.Empty;
                        RevisionsCount = string.Empty;
                        LastRevisionTime = string.Empty;
                    }
                    UpdateRevisions();
                }
            });
        }

        /// <summary>
        /// Dispatches the ModelSettings callback onto the UI thread.
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="ex"></param>
        private void ModelSettingsReadyCallback(ModelSettings settings, RepoWebClientException ex)
        {
            BeginInvoke(delegate
            {
                // ModelId and ModelName are set even when the settings request failed, so the temp
                // file name in UploadModel still has the model id.
                ModelId = model._id;
                ModelName = model.name;
                if (ex != null)
                {
                    Utility.ShowError("Failed to fetch model settings", "Server Error", ex);
                }
                else
                {
                    Type = settings.type;
                    Units = settings.unit;
                }
                // Raised in both branches, and it also re-announces UploadCommand so its enabled
                // state is checked again.
                UpdateModelSettings();
            });
        }

        private void ClearFields()
        {
            ModelId = null;
            ModelName = null;
            Type = null;
            Units = null;
            LastRevisionName = null;
            LastRevisionAuthor = null;
            LastRevisionTime = null;
            RevisionsCount = null;
            NewRevisionName = null;
            NewRevisionDescription = null;
            ProgressValue = 0;
            ProgressMessage = null;
            IsProgressBarVisible = false;

            OnPropertyChanged(nameof(NewRevisionName));
            OnPropertyChanged(nameof(NewRevisionDescription));
            OnPropertyChanged(nameof(ProgressValue));
            OnPropertyChanged(nameof(ProgressMessage));
            OnPropertyChanged(nameof(IsProgressBarVisible));

            // Announcing the cleared values makes the UI show blanks until the server callbacks
            // fill them in.
            UpdateModelSettings();
            UpdateRevisions();
        }

        #region UI Update Functions

        /// <summary>
        /// Updates simple properties for model settings.
        /// </summary>
        private void UpdateModelSettings()
        {
            OnPropertyChanged(nameof(ModelId));
            OnPropertyChanged(nameof(ModelName));
            OnPropertyChanged(nameof(Type));
            OnPropertyChanged(nameof(Units));
            // Re-announcing the command makes bound controls re-query whether an upload is
            // possible for the new model.
            OnPropertyChanged(nameof(UploadCommand));
        }

        /// <summary>
        /// Updates values related to revisions.
        /// </summary>
        private void UpdateRevisions()
        {
            OnPropertyChanged(nameof(Revisions));
            OnPropertyChanged(nameof(LastRevisionName));
            OnPropertyChanged(nameof(LastRevisionAuthor));
            OnPropertyChanged(nameof(LastRevisionTime));
            OnPropertyChanged(nameof(RevisionsCount));
        }

        #endregion UI Update Functions

        #region IModelView

        public string Title => "Upload New Revision";
        public Brush BackgroundColor => Utility.GetResource<SolidColorBrush>("DefaultBackground");

        public ICommand Back
        {
            get
            {
                // Returns to model selection; the back button is hidden while Uploading is true
                // through DisplayBackButton.
                return cmdReturnToModelSelect ?? (cmdReturnToModelSelect = new RelayCommand(x => stateManager.GoToModelSelect(false)));
            }
        }

        public bool ShowUploadButton
        {
            get
            {
                // Hidden during this view's upload and during any outside export.
                return !ExportingExternal && !Uploading;
            }
        }

        public bool ShowCancelButton
        {
            get
            {
                // Shown only for this view's own upload; an outside export never shows Cancel
                // here.
                return Uploading && !ExportingExternal;
            }
        }

        public bool Uploading
        {
            get => uploading;
            private set
            {
                // Acts only on a real change. It pushes the value into
                // InteractionManager.IsExporting, hides back navigation and log-out while true,
                // and notifies every dependent property.
                if(value != uploading)
                {
                    uploading = value;
                    stateManager.InteractionManager.IsExporting = value;
                    DisplayBackButton = !value;
                    CanLogOut = !value;
                    OnPropertyChanged(nameof(Uploading));
                    OnPropertyChanged(nameof(DisplayBackButton));
                    OnPropertyChanged(nameof(CanLogOut));
                    OnPropertyChanged(nameof(ShowUploadButton));
                    OnPropertyChanged(nameof(ShowCancelButton));

                }
            }
        }

        public bool ExportingExternal
        {
           get
            {
                // IsExporting true with Uploading false counts as external; both true means this
                // view's own upload, so the result is false.
                return (stateManager.InteractionManager.IsExporting) && !Uploading;
            }
        }

        #endregion IModelView

        /// <summary>
        /// Checks whether the current application allows changing the level of detail.
        /// </summary>
        public bool SupportsLevelOfDetail { get; set; }

        /// <summary>
        /// Sets the level of detail for exports. Low, Medium or High.
        /// </summary>
        public Utility.LevelOfDetail LevelOfDetail
        {
            get => levelOfDetail;
            set
            {
                if (levelOfDetail != value)
                {
                    levelOfDetail = value;
                    OnPropertyChanged(nameof(LevelOfDetail));
                }
            }
        }

        private void OnDisplayStyleChanged(object sender, EventArgs e)
        {
            // Texture support is read again whenever the display style changes.
            CanExportTextures = stateManager.InteractionManager.CanExportTextures;

            // Textures are switched off when the new display style can't export them.
            if (!CanExportTextures)
            {
                // ExportTextures is forced off when support is lost but is not switched back on
                // when support returns.
                ExportTextures = false;
            }
        }

        private void OnActiveDocumentChanged(object sender, EventArgs e)
        {
            if (Exportable2DViews.ShowItems)
            {
                // The reload happens only while the list is expanded.
                Exportable2DViews.ReloadItems(true);
            }
        }

        /// <summary>
        /// Sets whether to export textures.
        /// </summary>
        public bool ExportTextures
        {
            get
            {
                return exportTextures;
            }
            set
            {
                if (exportTextures != value)
                {
                    exportTextures = value;
                    OnPropertyChanged(nameof(ExportTextures));
                }
            }
        }

        /// <summary>
        /// Sets whether it is possible to export textures.
        /// </summary>
        public bool CanExportTextures
        {
            get
            {
                return canExportTextures;
            }
            set
            {
                if (canExportTextures != value)
                {
                    canExportTextures = value;
                    OnPropertyChanged(nameof(CanExportTextures));
                }
            }
        }

        /// <summary>
        /// Field that holds the list of 2D Views that are exportable.
        /// </summary>
        public Exportable2DViewsListViewModel Exportable2DViews { get; set; }

        /// <summary>
        /// Callback that provides a list of exportable elements.
        /// </summary>
        /// <returns></returns>
        private List<Exportable2DView> GetExportable2DViews()
        {
            // Passed to the 2D view list as its item source in InstantiateData.
            return stateManager.InteractionManager.GetExportable2DViews();
        }

        #region IDataErrorInfo
        /// <summary>
        /// Holds the result of the most recent indexer call for any column, so asking about another
        /// column resets it to null.
        /// </summary>
        public string Error { get; private set; }

        /// <summary>
        /// Only NewRevisionName is checked, and the tests run in order: empty gives the first
        /// message, a regex miss such as "my rev" gives the second, and a tag already among
        /// Revisions gives the third.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string error = null;

                if (columnName == nameof(NewRevisionName))
                {
                    if (string.IsNullOrEmpty(NewRevisionName))
                        error = "Revision name cannot be empty";
                    else if (!revNameRegex.IsMatch(NewRevisionName))
                        error = "Revision name can only contain aplphanumeric values and underscores, with a maximum length of 20 characters";
                    else if (Revisions != null)
                    {
                        // Uses default string equality, so "V1" does not clash with an existing
                        // "v1".
                        if (Revisions.Select(x => x.tag).Contains(NewRevisionName))
                            error = "Revision name is already in used, please try a different name";
                    }
                }

                Error = error;
                OnPropertyChanged(nameof(Error));
                return error;
            }
        }
        #endregion
    }
}
