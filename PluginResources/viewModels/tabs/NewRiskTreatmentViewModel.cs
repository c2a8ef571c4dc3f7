/*
 * Holds the Treatment tab's state for a new risk. SetState blanks the text fields, sets the status
 * to UNMITIGATED, and loads the stage and type option lists from the namespace criteria. Changes
 * to the treated likelihood, consequence or status raise notices for the derived score, colour and
 * icon, which are recomputed on each read. SelectSuggestedTreatment opens a modal dialog that
 * fetches suggestions matching the criteria object passed to the constructor. The chosen
 * suggestion's stage, type, description and detail are then copied into the tab.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using PluginResources.dataStructures;
using PluginResources.helpers;
using PluginResources.viewModels.controlsViewModels;
using PluginResources.viewModels.helpers;
using PluginResources.views.tabs;
using repoInterface;

namespace PluginResources.viewModels.tabs
{
    /// <summary>
    /// Treatment tab for a new risk; values stay local until the ticket is created, unlike
    /// RiskTreatmentViewModel which saves on every change.
    /// </summary>
    internal class NewRiskTreatmentViewModel : TabViewModel
    {
        /// <summary>
        /// Only read here: it is handed to the suggestion dialog, so the query uses whatever its
        /// fields hold when the command runs.
        /// </summary>
        private readonly SuggestionMitigationCriteria suggestionMitigationCriteria;

        /// <summary>
        /// Backing fields for Stage and Type, whose setters raise their own change notices, unlike
        /// Treatment and TreatmentDetails.
        /// </summary>
        private string stage;
        private string type;

        /// <summary>
        /// The StateManager goes to the base class; the command below reaches the repository
        /// through stateManager.Controller.
        /// </summary>
        public NewRiskTreatmentViewModel(SuggestionMitigationCriteria suggestionMitigationCriteria, StateManager stateManager) : base("Treatment", stateManager)
        {
            this.suggestionMitigationCriteria = suggestionMitigationCriteria;
        }

        internal override void SetState(Ticket ticket, Namespace ns)
        {
            base.SetState(ticket, ns);
            // Stage and Type go through their notifying setters; Treatment, TreatmentDetails and
            // ResidualRisk are plain auto-properties.
            Stage = string.Empty;
            Type = string.Empty;
            Treatment = string.Empty;
            TreatmentDetails = string.Empty;
            ResidualRisk = string.Empty;
            // Treated levels start UNSET rather than VERY_LOW, so no residual score is implied
            // before the user picks one.
            CurrentTreatmentStatus = RiskLevels.UNMITIGATED;
            CurrentTreatedRiskConsequence = Levels.UNSET;
            CurrentTreatedRiskLikelihood = Levels.UNSET;

            // With a null ns the previous StageList and TypeList are kept.
            if (ns != null)
            {
               FillMitigationCriteria(ns);
            }
        }

        /// <summary>
        /// StageList and TypeList take the namespace criteria's own List instances; the notices are
        /// needed because their setters are plain.
        /// </summary>
        private void FillMitigationCriteria(Namespace ns)
        {
            MitigationsCriteria mitigationsCriteria = ns.MitigationCriteria;
            TypeList = mitigationsCriteria.mitigation_type;
            StageList = mitigationsCriteria.mitigation_stage;

            OnPropertyChanged("TypeList");
            OnPropertyChanged("StageList");
        }

        public string Treatment { get; set; }

        public string TreatmentDetails { get; set; }

        public string ResidualRisk { get; set; }

        private Levels currentTreatedRiskConsequence;

        /// <summary>
        /// The setter announces the derived level, colour and icon, but not
        /// CurrentTreatedRiskConsequence itself.
        /// </summary>
        public Levels CurrentTreatedRiskConsequence
        {
            get { return currentTreatedRiskConsequence; }
            set
            {
                currentTreatedRiskConsequence = value;
                OnPropertyChanged("TreatedLevelofRisk");
                OnPropertyChanged("RiskLevelColor");
                OnPropertyChanged("TreatmentIcon");
                OnPropertyChanged("TreatmentIconColor");
            }
        }

        private Levels currentTreatedRiskLikelihood;

        public Levels CurrentTreatedRiskLikelihood
        {
            get { return currentTreatedRiskLikelihood; }
            set
            {
                currentTreatedRiskLikelihood = value;
                OnPropertyChanged("TreatedLevelofRisk");
                OnPropertyChanged("RiskLevelColor");
                OnPropertyChanged("TreatmentIcon");
                OnPropertyChanged("TreatmentIconColor");
            }
        }

        /// <summary>
        /// Builds a fresh Label on each read; the colour string must be one BrushConverter can
        /// parse or the conversion throws.
        /// </summary>
        public object TreatmentIcon
        {
            get
            {
                var treatmentIconColor =
                    (Brush) new BrushConverter().ConvertFromString(TreatmentIconColor);
                // The icon shape comes from CurrentTreatmentStatus and its colour from the treated
                // levels, drawn in a 50 by 50 viewbox.
                return new Label
                {
                    Content = RiskHelper.GetIconViewbox(RiskHelper.ToStringRiskLevel(CurrentTreatmentStatus),
                        treatmentIconColor, 50, 50),
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center
                };
            }
        }

        /// <summary>
        /// Same calculation as TreatedLevelofRisk, repeated here to pick the icon colour.
        /// </summary>
        public string TreatmentIconColor =>
            RiskHelper.GetRiskLevelColor(RiskHelper.CalculateLevelOfRisk(CurrentTreatedRiskLikelihood,
                CurrentTreatedRiskConsequence));

        public Levels TreatedLevelofRisk =>
            RiskHelper.CalculateLevelOfRisk(CurrentTreatedRiskLikelihood, CurrentTreatedRiskConsequence);

        public string RiskLevelColor => RiskHelper.GetRiskLevelColor(TreatedLevelofRisk);

        private RiskLevels currentTreatmentStatus;
        /// <summary>
        /// Changing the status redraws the icon, whose colour still follows the treated levels.
        /// </summary>
        public RiskLevels CurrentTreatmentStatus
        {
            get { return currentTreatmentStatus; }
            set
            {
                currentTreatmentStatus = value;
                OnPropertyChanged("CurrentTreatmentStatus");
                OnPropertyChanged("TreatmentIcon");
                OnPropertyChanged("TreatmentIconColor");
            }
        }

        public string Stage
        {
            get { return stage; }
            set
            {
                stage = value;
                OnPropertyChanged("Stage");
            }
        }

        public string Type
        {
            get { return type; }
            set
            {
                type = value;
                OnPropertyChanged("Type");
            }
        }

        public List<string> StageList { get; private set; }

        public List<string> TypeList { get; private set; }

        public bool HasBasicEditRights => true;
        /// <summary>
        /// Constant, so the edit menu stays hidden for a risk not yet created.
        /// </summary>
        public bool ShowEditMenu => false;

        private ICommand cmdSelectSuggestedTreatment;

        public ICommand SelectSuggestedTreatment
        {
            get
            {
                // The command is cached, but each run builds a new dialog model, which fetches
                // suggestions again.
                return cmdSelectSuggestedTreatment ?? (cmdSelectSuggestedTreatment = new RelayCommand(
                            x =>
                            {
                                // Uses the criteria shared with the risk tab, so the suggestions
                                // match what was entered there; Namespace must be set.
                                var suggestedTreatmentsControlVm = new SuggestedTreatmentsControlViewModel
                                (suggestionMitigationCriteria, Namespace.Model.teamspace, stateManager.Controller);
                                var suggestedTreatmentsWindow = new SuggestedTreatmentsControlView(suggestedTreatmentsControlVm);
                                // ShowDialog blocks until the window closes, so the selection is
                                // read only after the user has picked a suggestion or dismissed
                                // the dialog.
                                suggestedTreatmentsWindow.ShowDialog();

                                // Null when the dialog was closed without choosing, in which case
                                // the fields are left unchanged.
                                if (suggestedTreatmentsControlVm.SelectedSuggestedMitigation != null)
                                {
                                    // The Stage and Type setters announce themselves; Treatment
                                    // and TreatmentDetails are plain properties, so they are
                                    // announced explicitly after they are set.
                                    Stage = suggestedTreatmentsControlVm.SelectedSuggestedMitigation.mitigation_stage;
                                    Type = suggestedTreatmentsControlVm.SelectedSuggestedMitigation.mitigation_type;
                                    Treatment = suggestedTreatmentsControlVm.SelectedSuggestedMitigation.mitigation_desc;
                                    TreatmentDetails = suggestedTreatmentsControlVm.SelectedSuggestedMitigation.mitigation_detail;
                                    OnPropertyChanged("Treatment");
                                    OnPropertyChanged("TreatmentDetails");
                                }
                            }));
            }
        }
    }
}
