/*
 * Backs the Treatment tab of a risk ticket, exposing the risk's mitigation and residual-risk
 * fields for editing. SetState must run first: it casts the ticket details to RiskDetails and
 * loads the stage and type choices from the namespace's mitigation criteria. Each setter writes
 * the new value into riskDetails and raises change notifications for it and for any values derived
 * from it. It then pushes that single field to the server through UpdateTicketProperty, passing
 * Parent.AddComment along. Risk-level and status edits also call Parent.Refresh. A command opens a
 * modal suggestion picker and copies the chosen suggestion back through the same setters.
 */
using System.Collections.Generic;
using System.Windows.Input;
using PluginResources.dataStructures;
using PluginResources.helpers;
using PluginResources.viewModels.controlsViewModels;
using PluginResources.viewModels.helpers;
using PluginResources.views.tabs;
using repoInterface;

namespace PluginResources.viewModels.tabs
{
    internal class RiskTreatmentViewModel : TabViewModel
    {
        /// <summary>
        /// Every property here reads and writes this object, so it is unset until SetState runs.
        /// </summary>
        private RiskDetails riskDetails;

        public RiskTreatmentViewModel(StateManager stateManager) : base("Treatment", stateManager)
        {
        }

        internal override void SetState(Ticket ticket, Namespace ns)
        {
            // The base handling runs before the cast; the ticket's details must be RiskDetails, or
            // the cast throws InvalidCastException.
            base.SetState(ticket, ns);
            riskDetails = (RiskDetails) ticket.TicketDetails;
            FillMitigationCriteria(ns);
        }

        private void FillMitigationCriteria(Namespace ns)
        {
            MitigationsCriteria mitigationsCriteria = ns.MitigationCriteria;
            // The lists are assigned through auto-properties, which do not notify on their own, so
            // both changes are raised by hand below.
            TypeList = mitigationsCriteria.mitigation_type;
            StageList = mitigationsCriteria.mitigation_stage;

            OnPropertyChanged("TypeList");
            OnPropertyChanged("StageList");
        }
       
        public string Treatment
        {
            get { return riskDetails.mitigation_desc; }
            set
            {
                // Unchanged values are ignored, so a binding writing back the same text causes no
                // server update.
                if (riskDetails.mitigation_desc != value)
                {
                    riskDetails.mitigation_desc = value;
                    OnPropertyChanged("Treatment");
                    // Only this one field is sent, with Parent.AddComment handed to
                    // UpdateTicketProperty.
                    riskDetails.UpdateTicketProperty(stateManager, Namespace.Model, "mitigation_desc", value, Parent.AddComment);
                }
            }
        }

        public string TreatmentDetails
        {
            get { return riskDetails.mitigation_detail; }
            set
            {
                if (riskDetails.mitigation_detail != value)
                {
                    riskDetails.mitigation_detail = value;
                    OnPropertyChanged("TreatmentDetails");
                    riskDetails.UpdateTicketProperty(stateManager, Namespace.Model, "mitigation_detail", value, Parent.AddComment);
                }
            }
        }

        public string ResidualRisk
        {
            get { return riskDetails.residual_risk; }
            set
            {
                if (riskDetails.residual_risk != value)
                {
                    riskDetails.residual_risk = value;
                    OnPropertyChanged("ResidualRisk");
                    riskDetails.UpdateTicketProperty(stateManager, Namespace.Model, "residual_risk", value, Parent.AddComment);
                }
            }
        }

        private ICommand cmdSelectSuggestedTreatment;

        public ICommand SelectSuggestedTreatment
        {
            get
            {
                return cmdSelectSuggestedTreatment ?? (cmdSelectSuggestedTreatment = new RelayCommand(
                            x =>
                            {
                                // A fresh picker view model is made each time; its constructor
                                // blocks until the suggestions have been fetched.
                                var suggestedTreatmentsControlVm = new SuggestedTreatmentsControlViewModel
                                (new SuggestionMitigationCriteria(riskDetails), riskDetails.account, stateManager.Controller);
                                var suggestedTreatmentsWindow = new SuggestedTreatmentsControlView(suggestedTreatmentsControlVm);
                                // ShowDialog returns only after the window closes, so the
                                // selection can be read straight after.
                                suggestedTreatmentsWindow.ShowDialog();

                                // Null when the window closed without a choice, in which case
                                // nothing changes. Otherwise each field goes through its setter,
                                // so only fields that differ are notified and sent; residual risk
                                // is left as it is.
                                if (suggestedTreatmentsControlVm.SelectedSuggestedMitigation != null)
                                {
                                    Stage = suggestedTreatmentsControlVm.SelectedSuggestedMitigation.mitigation_stage;
                                    Type = suggestedTreatmentsControlVm.SelectedSuggestedMitigation.mitigation_type;
                                    Treatment = suggestedTreatmentsControlVm.SelectedSuggestedMitigation.mitigation_desc;
                                    TreatmentDetails = suggestedTreatmentsControlVm.SelectedSuggestedMitigation.mitigation_detail;
                                }
                            }));
            }
        }

        /// <summary>
        /// Casts the base ticket to Risk; the consequence, likelihood and status setters raise this
        /// name again.
        /// </summary>
        public object TreatmentIcon => ((Risk) ticket).TreatmentIcon;

        public string TreatmentIconColor => ((Risk) ticket).TreatmentIconColor;

        public Levels CurrentTreatedRiskConsequence
        {
            get { return RiskHelper.ParseLevelsEnum(riskDetails.residual_consequence); }
            set
            {
                // Compares as parsed Levels, while the stored value is the enum cast to int.
                if (RiskHelper.ParseLevelsEnum(riskDetails.residual_consequence) != value)
                {
                    riskDetails.residual_consequence = (int)value;
                    OnPropertyChanged("CurrentTreatedRiskConsequence");
                    // TreatedLevelofRisk and both icon values depend on this level, so they are
                    // notified as well before the server update and Parent.Refresh.
                    OnPropertyChanged("TreatedLevelofRisk");
                    OnPropertyChanged("TreatmentIconColor");
                    OnPropertyChanged("TreatmentIcon");
                    riskDetails.UpdateTicketProperty(stateManager, Namespace.Model, "residual_consequence", (int) value, Parent.AddComment);
                    Parent.Refresh();
                }
            }
        }

        public Levels CurrentTreatedRiskLikelihood
        {
            get { return RiskHelper.ParseLevelsEnum(riskDetails.residual_likelihood); }
            set
            {
                // Unlike the consequence setter, this compares the stored int with the enum's int
                // directly.
                if (riskDetails.residual_likelihood != (int)value)
                {
                    riskDetails.residual_likelihood = (int)value;
                    OnPropertyChanged("CurrentTreatedRiskLikelihood");
                    OnPropertyChanged("TreatedLevelofRisk");
                    OnPropertyChanged("TreatmentIconColor");
                    OnPropertyChanged("TreatmentIcon");
                    riskDetails.UpdateTicketProperty(stateManager, Namespace.Model, "residual_likelihood", (int) value, Parent.AddComment);
                    Parent.Refresh();
                }
            }
        }

        /// <summary>
        /// Recomputed on every read from the two current levels, so it has no field of its own and
        /// relies on the notifications raised by their setters.
        /// </summary>
        public Levels TreatedLevelofRisk => RiskHelper.CalculateLevelOfRisk(CurrentTreatedRiskLikelihood, CurrentTreatedRiskConsequence);

        public RiskLevels CurrentTreatmentStatus
        {
            get { return RiskHelper.ParseRiskLevelsEnum(riskDetails.mitigation_status); }
            set
            {
                // The status is stored as text: the comparison parses it back to RiskLevels, and
                // the new value goes through ToStringRiskLevel, which is also what gets sent.
                if (RiskHelper.ParseRiskLevelsEnum(riskDetails.mitigation_status) != value )
                {
                    var status = RiskHelper.ToStringRiskLevel(value);
                    riskDetails.mitigation_status = status;
                    // Status does not feed TreatedLevelofRisk, so only its own and the icon
                    // notifications are raised.
                    OnPropertyChanged("CurrentTreatmentStatus");
                    OnPropertyChanged("TreatmentIconColor");
                    OnPropertyChanged("TreatmentIcon");
                    riskDetails.UpdateTicketProperty(stateManager, Namespace.Model, "mitigation_status", status, Parent.AddComment);
                    Parent.Refresh();
                }
            }
        }

        public string Stage
        {
            get { return riskDetails.mitigation_stage; }
            set
            {
                if (riskDetails.mitigation_stage != value)
                {
                    riskDetails.mitigation_stage = value;
                    OnPropertyChanged("Stage");
                    riskDetails.UpdateTicketProperty(stateManager, Namespace.Model, "mitigation_stage", value, Parent.AddComment);
                }
            }
        }

        public string Type
        {
            get { return riskDetails.mitigation_type; }
            set
            {
                if (riskDetails.mitigation_type != value)
                {
                    riskDetails.mitigation_type = value;
                    OnPropertyChanged("Type");
                    riskDetails.UpdateTicketProperty(stateManager, Namespace.Model, "mitigation_type", value, Parent.AddComment);
                }
            }
        }

        /// <summary>
        /// Filled from the namespace criteria in FillMitigationCriteria.
        /// </summary>
        public List<string> StageList { get; private set; }

        public List<string> TypeList { get; private set; }

        /// <summary>
        /// Editing rights follow the model's permission to create tickets.
        /// </summary>
        public bool HasBasicEditRights => Namespace.Model.CanCreateTicket();
    }
}
