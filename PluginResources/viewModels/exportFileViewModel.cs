/*
 * Drives the export-to-file page. It gathers the destination, units, level of detail, textures and
 * 2D views, checks the target path, and passes an ExportOptions to the shared interaction manager,
 * which reports progress, messages and completion through callbacks. Settings are restored from
 * the StateManager's settings store at construction and written back when an export starts. The
 * interaction manager's IsExporting flag is shared, so the page tells its own export apart from
 * one running elsewhere and hides or disables its controls to match. Host events for display
 * style, active document and project units keep texture support, the 2D view list and the selected
 * units current.
 */
using PluginResources.dataStructures;
using PluginResources.helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using repoInterface;
using System.Windows.Forms;

namespace PluginResources.viewModels
{
    class ExportFileViewModel : ViewModelBase, IModelView
    {
        #region constructor
        public ExportFileViewModel(StateManager stateManager)
        {
            this.stateManager = stateManager;
            // Each handler is removed before it is added, so this instance never holds two
            // subscriptions to the same host event.
            stateManager.InteractionManager.DisplayStyleChanged -= OnDisplayStyleChanged;
            stateManager.InteractionManager.DisplayStyleChanged += OnDisplayStyleChanged;
            stateManager.InteractionManager.ActiveDocumentChanged -= OnActiveDocumentChanged;
            stateManager.InteractionManager.ActiveDocumentChanged += OnActiveDocumentChanged;
            InstantiateData();
        }

        private void InstantiateData()
        {
            // The host capability flags are read once here; only texture support is refreshed
            // later, in OnDisplayStyleChanged.
            SupportsLevelOfDetail = stateManager.InteractionManager.SupportsLevelOfDetail;
            LevelOfDetail = Utility.DefaultLevelOfDetail;
            CanExportTextures = stateManager.InteractionManager.CanExportTextures;

            Exporting = false;
            showExportMessages = false;
            destPath = string.Empty;
            // The list is given GetExportable2DViews as its loader and is hidden when the host
            // cannot export 2D views; it must exist before RestoreCachedSettings, which reads its
            // IsEnabled.
            Exportable2DViews = new Exportable2DViewsListViewModel(GetExportable2DViews) { Prompt ="2D Annotations", IsHidden = !stateManager.InteractionManager.CanExport2DViews };
            // UnitsList has to be filled before UseProjectUnits is set, because that setter looks
            // up the project units in this list.
            UnitsList = new ObservableCollection<UnitsDisplay>()
            {
                new UnitsDisplay(){ Value = Units.MILLIMETRE, Label="mm"},
                new UnitsDisplay(){ Value = Units.CENTIMETRE, Label="cm"},
                new UnitsDisplay(){ Value = Units.DECIMETRE, Label="dm"},
                new UnitsDisplay(){ Value = Units.METRE, Label="m"},
                new UnitsDisplay(){ Value = Units.FEET, Label="ft"},
            };
            // Setting this to true subscribes to ProjectUnitsChanged and selects the current
            // project units at once.
            UseProjectUnits = true;
            // Restoring runs last, so stored values override the defaults above, and the defaults
            // stay wherever nothing was stored.
            RestoreCachedSettings();
        }
        
        /// <summary>
        /// This handler only runs while UseProjectUnits is true, because the setter unsubscribes it
        /// otherwise.
        /// </summary>
        private void ProjectUnitsChanged(object sender, ProjectUnitsChangedEventArgs args)
        {
            UpdateSelectedUnits(args.ProjectUnits);
        }

        private void UpdateSelectedUnits(Units projUnits)
        {
            // An unsupported unit falls back to metres and turns UseProjectUnits off, which also
            // unsubscribes from ProjectUnitsChanged, so later project changes no longer move the
            // selection.
            if (projUnits == Units.INVALID)
            {
                Utility.ShowError("Unsupported project units. Metres will be used by default", "Unsupported Units");
                projUnits = Units.METRE;
                UseProjectUnits = false;
            }

            // First throws when no entry matches, for example a valid Units value that is not in
            // UnitsList; the catch then selects metres.
            try
            {
                SelectedUnits = UnitsList.First(x => x.Value == projUnits);
            }
            catch
            {
                SelectedUnits = UnitsList.First(x => x.Value == Units.METRE);
            }
            
            // SelectedUnits is an auto-property, so the change is raised by hand for the bound
            // list to update.
            OnPropertyChanged("SelectedUnits");
        }

        /// <summary>
        /// This assigns the backing fields directly, so pathIsDirty keeps its initial true and the
        /// first export still checks the restored path.
        /// </summary>
        private void RestoreCachedSettings()
        {
            // The defaults are Untitled.bim in the user's Personal (Documents) folder.
            destFileName = stateManager.SettingsManager.GetStringValue("DestFileName", "Untitled.bim");
            destPath = stateManager.SettingsManager.GetStringValue("DestPath", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            if (SupportsLevelOfDetail)
            {
                // -1 marks a missing setting and keeps the default from InstantiateData; any other
                // number is cast straight to the enum.
                int levelOfDetailSetting = stateManager.SettingsManager.GetIntValue("ExportLevelOfDetail", -1);
                if (levelOfDetailSetting != -1)
                    LevelOfDetail = (Utility.LevelOfDetail)levelOfDetailSetting;

            }

            if (Exportable2DViews.IsEnabled)
            {
                bool enable2DViews = stateManager.SettingsManager.GetBoolValue("ExportShowExportable2DViews", false);
                Exportable2DViews.ShowItems = enable2DViews;
            }
            // These are raised by hand because the fields were set without their notifying
            // setters.
            OnPropertyChanged("DestFileName");
            OnPropertyChanged("DestPath");
        }

        /// <summary>
        /// This writes back the keys that RestoreCachedSettings reads, saving the level-of-detail
        /// and 2D-view keys only under the same conditions in which they are restored.
        /// </summary>
        private void StoreCachedSettings()
        {
            stateManager.SettingsManager.SetStringValue("DestFileName", destFileName);
            stateManager.SettingsManager.SetStringValue("DestPath", destPath);            
            if (SupportsLevelOfDetail)
                stateManager.SettingsManager.SetIntValue("ExportLevelOfDetail", (int)LevelOfDetail);
            if (Exportable2DViews.IsEnabled)
                stateManager.SettingsManager.SetBoolValue("ExportShowExportable2DViews", Exportable2DViews.ShowItems);
        }
        #endregion

        #region export methods

        /// <summary>
        /// Resolves the output file path, asks for overwrite confirmation when needed, then starts
        /// the export; nothing starts if the path holds invalid characters or the user declines.
        /// </summary>
        private void ExportToFile()
        {
            bool beginExport = true;
            string filePath = null;
            // A relative destination is placed in the Personal folder, so "exports" becomes
            // "<Documents>\exports"; the field is set directly, so pathIsDirty is left unchanged.
            if (!Path.IsPathRooted(destPath))
            {
                destPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), destPath);
                OnPropertyChanged("DestPath");
            }

            // pathIsDirty is true when the path was typed, restored or already used by an export,
            // and false only straight after a browse, whose dialog supplied a complete file name.
            if (pathIsDirty)
            {
                if (HasPathInvalidCharacter())
                {
                    Utility.ShowError("File full path contains invalid characters", "Export Failed");

                    beginExport = false;
                }
                else
                {
                    // An empty name becomes Untitled.bim, and the extension is added when missing:
                    // "model" in C:\out gives C:\out\model.bim.
                    if (string.IsNullOrEmpty(destFileName))
                        destFileName = "Untitled.bim";

                    filePath = Path.Combine(destPath, destFileName);
                    if (!filePath.EndsWith(".bim"))
                        filePath += ".bim";

                    // An existing file is overwritten only if the user answers Yes.
                    if (File.Exists(filePath))
                    {
                        beginExport = System.Windows.Forms.MessageBox.Show("Destination file already exists, would you like to overwrite it?",
                            "File already exists", System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes;
                    }
                }
            }
            else
            {
                // The browsed name is used as it is, with no extension check and no overwrite
                // prompt.
                filePath = Path.Combine(destPath, destFileName);
            }

            if (beginExport)
                StartExport(filePath);
        }

        /// <summary>
        /// Marks the export as running and builds ExportOptions from the current choices. It passes
        /// them to the interaction manager with UpdateProgress and UpdateMessage as reporting
        /// callbacks, plus a completion callback that resets the UI.
        /// </summary>
        private void StartExport(string filePath)
        {
            UpdateExportStatus(true);
            UpdateMessage("Exporting started");
            UpdateProgress(0.0f);

            ExportOptions options = new ExportOptions();
            options.DestPath = filePath;
            options.Units = SelectedUnits.Value;
            options.LevelOfDetail = LevelOfDetail;
            options.ExportTextures = ExportTextures;
            // Selected 2D views are sent only when the list is shown and has entries; a hidden
            // list sends none.
            if (Exportable2DViews.ShowItems && Exportable2DViews.Value.Any())
            {
                options.Exportable2DViews.AddRange(Exportable2DViews.Value.Select(e => e.Element));
            }

            try
            {

                stateManager.InteractionManager.ExportToFile(options
                    , UpdateProgress
                    , UpdateMessage
                    , (exportResults, ex) =>
                    {
                        // status is also the final progress value: 1 for success, 0 after an
                        // error.
                        int status = 1;
                        string message = "Done";

                        if (ex != null)
                        {
                            Utility.ShowError("Failed to export to file", "Export Failed", ex);
                            message = "Failed: " + ex.Message;
                            status = 0;
                        }

                        // The completion UI work is queued through BeginInvoke, so the exporting
                        // flag, final message, progress and success box are all updated from
                        // there.
                        BeginInvoke(() =>
                        {
                            UpdateExportStatus(false);
                            UpdateMessage(message);
                            UpdateProgress(status);
                            if (ex == null)
                            {
                                string successMessage = "The export has been completed successfully";
                                // The null-conditional makes a missing result count as no skipped
                                // entities; when some entities were skipped, the unsupported-type
                                // summary is added to the message.
                                if (exportResults?.SkippedEntities > 0)
                                {
                                    successMessage += $"\n\n{exportResults.GetUnsupportedTypeSummary()}";
                                }
                                Utility.ShowMessage(successMessage, "Export Completed");
                            }
                        });
                    });
                // These run whenever ExportToFile returns without throwing, even if the export
                // later reports an error through ex. Setting pathIsDirty makes the next export
                // check the path again and ask before overwriting the file just written.
                StoreCachedSettings();
                pathIsDirty = true;
            }
            catch(Exception ex)
            {
                // A failure thrown right away clears the exporting flags so the export button
                // comes back; the progress message stays as it was.
                Utility.ShowError(ex.Message, "Application Error");
                UpdateExportStatus(false);
            }
        }

        private void CancelExport()
        {
            stateManager.InteractionManager.CancelExport();
        }

        
        /// <summary>
        /// Both the folder and the file name are checked against Path.GetInvalidPathChars.
        /// </summary>
        private bool HasPathInvalidCharacter()
        {
            char[] invalidpath = Path.GetInvalidPathChars();
            return destPath.IndexOfAny(invalidpath) != -1 || destFileName.IndexOfAny(invalidpath) != -1;
        }

        private void UpdateMessage(string message)
        {
            // The value and its notification are set together inside InvokeBackground, since this
            // is also called from the export's callbacks.
            InvokeBackground(() =>
            {
                ProgressMsg = message;
                OnPropertyChanged("ProgressMsg");
            });
        }

        /// <summary>
        /// Receives both the fractional progress from the export and the 0 or 1 final status.
        /// </summary>
        private void UpdateProgress(float progress)
        {
            InvokeBackground(() =>
            {
                CurrentProgress = progress;
                OnPropertyChanged("CurrentProgress");
            });
        }

        /// <summary>
        /// Sets both the local Exporting flag and the shared IsExporting flag, which other views
        /// read as ExportingExternal, then raises every property derived from them.
        /// </summary>
        private void UpdateExportStatus(bool isExporting, bool isExportMessageShown = true)
        {
            Exporting = isExporting;
            stateManager.InteractionManager.IsExporting = isExporting;
            showExportMessages = isExportMessageShown;
            OnPropertyChanged("Exporting");
            OnPropertyChanged("ShowExportButton");
            OnPropertyChanged("ShowCancelButton");
            OnPropertyChanged("ShowExportMessages");
        }

        /// <summary>
        /// Opens a save dialog set to the current folder and name. On OK it stores the chosen
        /// folder and name and clears pathIsDirty, so the next export uses that file exactly as
        /// chosen.
        /// </summary>
        private void BrowseForPath()
        {
            // Invalid characters are replaced by the defaults, so the dialog opens on the Personal
            // folder with Untitled.bim.
            if (HasPathInvalidCharacter())
            {
                destPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                destFileName = "Untitled.bim";
            }

            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "alsaTor BIM file|*.bim";
            dialog.FileName = Path.Combine(destPath, destFileName);

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string filePath = dialog.FileName;
                // The fields are set directly and notified by hand, so the setters don't mark the
                // path dirty again.
                destFileName = Path.GetFileName(filePath);
                destPath = Path.GetDirectoryName(filePath);
                OnPropertyChanged("DestPath");
                OnPropertyChanged("DestFileName");
                pathIsDirty = false;
            }
        }

        /// <summary>
        /// This goes through DestFileName, which marks the path dirty, so the next export falls
        /// back to Untitled.bim.
        /// </summary>
        private void ClearFilename()
        {
            DestFileName = string.Empty;
        }
        #endregion methods

        #region commands
        /// <summary>
        /// Commands are created on first read and then cached, so bindings always get the same
        /// instance.
        /// </summary>
        private ICommand cmdExport;
        public ICommand ExportFileCommand
        {
            get
            {
                if (cmdExport == null)
                {
                    cmdExport = new RelayCommand(p => ExportToFile(), o => { return CanExecuteExport(); });
                }
                return cmdExport;
            }
        }

        private ICommand cmdCancelExport;
        public ICommand CancelExportCommand
        {
            get
            {
                if (cmdCancelExport == null)
                {
                    cmdCancelExport = new RelayCommand(p => CancelExport(), o => { return CanCancel(); });
                }
                return cmdCancelExport;
            }
        }

        private ICommand cmdBrowse;
        public ICommand BrowsePathCommand
        {
            get
            {
                if (cmdBrowse == null)
                {
                    // Browsing and clearing are blocked only while this page's own export runs.
                    cmdBrowse = new RelayCommand(p => BrowseForPath(), o => !Exporting);
                }
                return cmdBrowse;
            }
        }

        private ICommand cmdClearFilename;
        public ICommand ClearFilenameCommand
        {
            get
            {
                if (cmdClearFilename == null)
                {
                    cmdClearFilename = new RelayCommand(p => ClearFilename(), o => !Exporting);
                }
                return cmdClearFilename;
            }
        }
        #endregion commands

        #region properties

        /// <summary>
        /// Besides deciding whether export is allowed, this raises the visibility properties;
        /// ExportingExternal is computed from the shared IsExporting flag, so they are refreshed
        /// each time availability is checked.
        /// </summary>
        private bool CanExecuteExport()
        {
            OnPropertyChanged("ExportingExternal");
            OnPropertyChanged("ShowExportButton");
            OnPropertyChanged("ShowCancelButton");
            OnPropertyChanged("ShowExportMessages");
            // Export needs an idle page, a non-empty destination folder and no export running
            // elsewhere.
            return !Exporting && DestPath != string.Empty && !ExportingExternal;
        }

        /// <summary>
        /// Cancel is offered only for this page's own export, not for one started elsewhere.
        /// </summary>
        private bool CanCancel()
        {
            OnPropertyChanged("ShowCancelButton");
            OnPropertyChanged("ShowExportButton");
            return Exporting && !ExportingExternal;
        }

        public ObservableCollection<UnitsDisplay> UnitsList { get; private set; }
        public UnitsDisplay SelectedUnits { get; set; }

        private bool useProjectUnits;
        public bool UseProjectUnits
        {
            get { return useProjectUnits; }
            // Setting true subscribes to ProjectUnitsChanged and syncs the selection now; setting
            // false only unsubscribes and leaves the current selection.
            set
            {
                useProjectUnits = value;
                if (value)
                {
                    stateManager.InteractionManager.ProjectUnitsChanged += ProjectUnitsChanged;
                    Units projUnits = stateManager.InteractionManager.GetProjectUnits();
                    // If the project units are invalid, UpdateSelectedUnits sets this property
                    // back to false before the notification below runs.
                    UpdateSelectedUnits(projUnits);
                }
                else
                {
                    stateManager.InteractionManager.ProjectUnitsChanged -= ProjectUnitsChanged;
                }
                OnPropertyChanged("UseProjectUnits");
            }
        }

        private string destFileName;
        public string DestFileName
        {
            get { return destFileName; }
            set
            {
                destFileName = value;
                // Any edit marks the path dirty, so ExportToFile checks it again and looks for an
                // existing file.
                pathIsDirty = true;
                OnPropertyChanged("DestFileName");
            }
        }

        private string destPath;
        public string DestPath
        {
            get { return destPath; }
            set
            {
                destPath = value;
                // Same rule as DestFileName: editing the folder forces checking on the next
                // export.
                pathIsDirty = true;
                OnPropertyChanged("DestPath");
            }
        }

        private readonly StateManager stateManager;
        private bool showExportMessages;

        public string Title { get { return "Export to file"; } }

        public bool DisplayBackButton { get { return false; } }
        /// <summary>
        /// Export and Cancel are never shown together: Export needs no export running at all, and
        /// Cancel needs this page's own export.
        /// </summary>
        public bool ShowExportButton { get { return !ExportingExternal && !Exporting; } }
        public bool ShowCancelButton { get { return Exporting && !ExportingExternal; } }
        public bool Exporting { get; private set; }
        /// <summary>
        /// True when the shared flag shows an export that this page did not start.
        /// </summary>
        public bool ExportingExternal { get { return stateManager.InteractionManager.IsExporting && !Exporting; } }

        public bool ShowExportMessages
        {
            // Messages are hidden while another page's export runs, even if this page last showed
            // its own.
            get { return showExportMessages && !ExportingExternal; }
            private set
            {
                showExportMessages = value;
            }
        }

        public string ProgressMsg { get; private set; }
        public float CurrentProgress { get; set; }
        public ICommand Back { get { return null; } }
        public bool CanLogOut { get { return false; } }
        public bool SupportsLevelOfDetail { get; set; }

        private Utility.LevelOfDetail levelOfDetail;
        public Utility.LevelOfDetail LevelOfDetail
        {
            get
            {
                return levelOfDetail;
            }
            set
            {
                // Notifies only on a real change.
                if (levelOfDetail != value)
                {
                    levelOfDetail = value;
                    OnPropertyChanged("LevelOfDetail");
                }
            }
        }
        #endregion properties
        #region Event Handlers
        private void OnActiveDocumentChanged(object sender, EventArgs e)
        {
            // The 2D view list is reloaded for the new document only while it is shown.
            if (Exportable2DViews.ShowItems)
                Exportable2DViews.ReloadItems(true);
        }
        /// <summary>
        /// Refreshes texture support after a display style change and resets the texture option
        /// when support is lost.
        /// </summary>
        private void OnDisplayStyleChanged(object sender, EventArgs e)
        {
            CanExportTextures = stateManager.InteractionManager.CanExportTextures;
            // Clearing ExportTextures stops StartExport from asking for textures once support is
            // lost.
            if (!CanExportTextures)
                ExportTextures = false;
        }
        #endregion Event Handlers

        /// <summary>
        /// Starts true, so an export made before any browse goes through the full path check.
        /// </summary>
        private bool pathIsDirty = true;
        private bool exportTextures;
        public bool ExportTextures
        {
            get { return exportTextures; }
            set
            {
                if (exportTextures != value)
                {
                    exportTextures = value;
                    OnPropertyChanged("ExportTextures");
                }
            }
        }
        private bool canExportTextures;
        public bool CanExportTextures
        {
            get { return canExportTextures; }
            set
            {
                if (canExportTextures != value)
                {
                    canExportTextures = value;
                    OnPropertyChanged("CanExportTextures");
                }
            }
        }

        public Exportable2DViewsListViewModel Exportable2DViews { get; set; }

        /// <summary>
        /// The loader given to Exportable2DViews; it asks the host for the views each time the list
        /// loads.
        /// </summary>
        private List<Exportable2DView> GetExportable2DViews()
        {
            return stateManager.InteractionManager.GetExportable2DViews();
        }

        /// <summary>
        /// Looked up in the application resources under DefaultBackground on every read.
        /// </summary>
        public Brush BackgroundColor 
        {
            get { return Utility.GetResource<SolidColorBrush>("DefaultBackground"); }
        }
    }
}
