/*
 * Builds a new risk from two tab view models, properties and treatment, which share one
 * SuggestionMitigationCriteria object. Submitting gathers the tab values into a RiskDetails. If no
 * image was attached, it first captures a screenshot. It then saves the current viewpoint,
 * attaches the image string to it and posts the risk. Each step runs inside the previous step's
 * callback, so this order is fixed. On success, the state manager is told about the new risk and
 * the form resets; on failure, an error is shown and submission is re-enabled.
 */
using PluginResources.dataStructures;
using PluginResources.viewModels.helpers;
using PluginResources.viewModels.tabs;
using repoInterface;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using repoInterface.RepoController;
using System.Windows.Media;

namespace PluginResources.viewModels
{
    class NewRiskViewModel : NewTicketViewModel, IModelView
    {
        public override string Title { get => "New Risk"; }

        private NewRiskPropertiesViewModel NewRiskProperties;
        private NewRiskTreatmentViewModel NewRiskTreatment;

        public Brush BackgroundColor => Utility.GetResource<SolidColorBrush>("TertiaryLightest");

        public NewRiskViewModel(StateManager stateManager) : base(stateManager)
        {
            // One criteria instance is handed to both tabs, so both work on the same suggestion
            // data.
            var suggestedCriteria = new SuggestionMitigationCriteria();
            NewRiskProperties = new NewRiskPropertiesViewModel(suggestedCriteria);
            NewRiskTreatment = new NewRiskTreatmentViewModel(suggestedCriteria, stateManager);

            TabViewModels = new ObservableCollection<TabViewModel>
            {
               NewRiskProperties,
               NewRiskTreatment
            };
        }

        /// <summary>
        /// Called when a namespace is set and again after a successful post, so the form is
        /// reusable for the next risk.
        /// </summary>
        protected override void InitialiseData()
        {
            TicketTitle = "Untitled Risk";
            SubmittingTicket = false;

            NewRiskProperties.SetState(null, Namespace);
            NewRiskTreatment.SetState(null, Namespace);

            OnPropertyChanged(nameof(TicketTitle));
        }

        protected override void SubmitTicket()
        {
            // Set before anything else so the SaveTicket command's can-execute check blocks a
            // second submit while this one is in flight.
            SubmittingTicket = true;

            // assigned_roles holds at most one entry, the current assignee's Value. An empty
            // DueDate is sent as 0; any other text goes through DateTimeOffset.Parse into Unix
            // milliseconds.
            var newRisk = new RiskDetails
            {
                name = TicketTitle,
                assigned_roles = NewRiskProperties.CurrentAssigned == null ? new List<string>() : new List<string>() { NewRiskProperties.CurrentAssigned.Value },
                category = NewRiskProperties?.CurrentCategory?.Value,
                desc = NewRiskProperties.Description,
                consequence = (int) NewRiskProperties.CurrentConsequence,
                likelihood = (int) NewRiskProperties.CurrentRiskLikelihood,

                associated_activity = NewRiskProperties.AssociatedActivity,
                risk_factor = NewRiskProperties.RiskFactor,
                location_desc = NewRiskProperties.Location,
                element = NewRiskProperties.ElementType,
                scope = NewRiskProperties.ConstructionScope,
                due_date = NewRiskProperties.DueDate == string.Empty ? 0 : DateTimeOffset.Parse(NewRiskProperties.DueDate).ToUnixTimeMilliseconds(),

                //suggestion
                mitigation_desc = NewRiskTreatment.Treatment,
                mitigation_detail = NewRiskTreatment.TreatmentDetails,
                mitigation_stage = NewRiskTreatment.Stage,
                mitigation_type = NewRiskTreatment.Type,
                mitigation_status = RiskHelper.ToStringRiskLevel(NewRiskTreatment.CurrentTreatmentStatus),

                residual_likelihood = (int)NewRiskTreatment.CurrentTreatedRiskLikelihood,
                residual_consequence = (int)NewRiskTreatment.CurrentTreatedRiskConsequence,
                residual_risk = NewRiskTreatment.ResidualRisk
            };

            // With no image attached, a screenshot is taken and processed first. The rest of the
            // submit then continues inside the screenshot callback, and the temporary file is
            // deleted after use.
            if (NewRiskProperties.RiskImage == null)
            {
                try
                {
                    stateManager.InteractionManager.GetScreenshot(screenshotFilePath =>
                    {
                        SetImageData(Utility.ProcessImage(screenshotFilePath, false, false));
                        SaveScreenshotAndViewThenPost(newRisk);
                        System.IO.File.Delete(screenshotFilePath);
                    });
                }
                catch (Exception e)
                {
                    Utility.ShowError(e.Message, "Application Error");
                    // Clearing the flag lets the user try to submit again.
                    SubmittingTicket = false;
                }
            }
            else
                SaveScreenshotAndViewThenPost(newRisk);
        }

        /// <summary>
        /// The viewpoint is saved in the model's units. Only in its callback are the viewpoint and
        /// screenshot attached and the risk posted, so the post always carries the saved viewpoint.
        /// </summary>
        private void SaveScreenshotAndViewThenPost(RiskDetails newRisk)
        {
            try
            {
                stateManager.InteractionManager.SaveViewPoint(Namespace.Model.Units, (vp) =>
                {
                    newRisk.viewpoint = vp;
                    // RiskImage holds the string part of the processed image set by SetImageData.
                    newRisk.viewpoint.screenshot = NewRiskProperties.RiskImage;
                    stateManager.Controller.PostNewRisk(Namespace.Model, newRisk, OnPostNewRisk);
                });
                
            }
            catch(Exception e)
            {
                Utility.ShowError(e.Message, "Application Error");
                SubmittingTicket = false;
            }
        }

        /// <summary>
        /// An error shows a message and re-enables submitting. A created risk is reported to the
        /// state manager and the form is reset.
        /// </summary>
        private void OnPostNewRisk(RiskDetails createdRisk, RepoWebClientException repExc)
        {
            if(repExc != null)
            {
                Utility.ShowError("Failed to create a new risk", "Risk Creation Failed", repExc);
                SubmittingTicket = false;
            }
            else if(createdRisk != null)
            {
                BeginInvoke(() =>
                {
                    stateManager.NewTicketCreated(Namespace, createdRisk);
                    InitialiseData();
                });
            }
        }

        /// <summary>
        /// Item1 is kept as the string sent with the viewpoint; Item2's bytes become the preview
        /// Screenshot. A null tuple leaves the current image unchanged.
        /// </summary>
        protected override void SetImageData(Tuple<string,byte[]> imgData)
        {
            if(imgData != null)
            {
                NewRiskProperties.RiskImage = imgData.Item1;
                NewRiskProperties.Screenshot = Utility.BytesToBitImage(imgData.Item2);
            }
        }
    }
}
