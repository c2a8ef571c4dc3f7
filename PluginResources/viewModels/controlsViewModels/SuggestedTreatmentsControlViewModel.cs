/*
 * Fetches suggested treatments for a risk once, synchronously, while being constructed, then
 * offers them filtered by stage and type for a picker window. The constructor builds the stage and
 * type choice lists from the fetched data, each headed by "All". Each change of either selection
 * recomputes Treatments from the full fetched list. Choosing a treatment stores it in
 * SelectedSuggestedMitigation and invokes CloseWindow, so the caller reads the choice after the
 * window has closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using PluginResources.helpers;
using repoInterface;
using repoInterface.RepoController;

namespace PluginResources.viewModels.controlsViewModels
{
    internal class SuggestedTreatmentsControlViewModel : ViewModelBase
    {
        /// <summary>
        /// Heads both choice lists; when it is selected, that filter lets every treatment through.
        /// </summary>
        private const string allText = "All";

        private readonly List<SuggestedMitigation> allSuggestedTreatments;

        private string selectedStage;
        private string selectedType;

        public SuggestedTreatmentsControlViewModel(SuggestionMitigationCriteria suggestionMitigationCriteria, string account, RepoController controller)
        {
            allSuggestedTreatments = new List<SuggestedMitigation>();

            // The fetch must finish before the lists are built; on failure the list stays empty,
            // leaving Stages and Types as just "All" and Treatments empty.
            GetSuggestedTreatments(suggestionMitigationCriteria, account, controller);
            Stages = new List<string>{ allText };
            // Distinct keeps first-seen order, so stages A, B, A give the list "All", "A", "B".
            Stages.AddRange(allSuggestedTreatments.Select(m => m.mitigation_stage).Distinct());
            Types = new List<string> { allText };
            Types.AddRange(allSuggestedTreatments.Select(m => m.mitigation_type).Distinct());
            // Setting SelectedStage filters while selectedType is still null, so only entries
            // whose type is null survive that pass; the next line recomputes with both at "All".
            SelectedStage = Stages[0];
            SelectedType = Types[0];
        }

        public Action CloseWindow { get; set; }

        public List<string> Stages { get; }
        public List<string> Types { get; }

        public string SelectedStage
        {
            get { return selectedStage; }
            set
            {
                selectedStage = value;
                OnPropertyChanged("SelectedStage");
                UpdateTreatmentsList();
            }
        }

        public string SelectedType
        {
            get { return selectedType; }
            set
            {
                selectedType = value;
                OnPropertyChanged("SelectedType");
                UpdateTreatmentsList();
            }
        }

        public IEnumerable<SuggestedMitigation> Treatments { get; private set; }

        public SuggestedMitigation SelectedSuggestedMitigation { get; private set; }

        private void GetSuggestedTreatments(SuggestionMitigationCriteria suggestionMitigationCriteria, string account,
            RepoController controller)
        {
            // The event makes this method wait until the controller's callback has run, whatever
            // its outcome.
            using (var waitLock = new ManualResetEventSlim(false))
            {
                controller.GetSuggestedTreatments(suggestionMitigationCriteria, account, (suggestedMitigations, exception) =>
                {
                    if (exception != null)
                    {
                        Utility.ShowError("Failed to fetch suggested treatments", "Server Error", exception);
                    }
                    else
                    {
                        allSuggestedTreatments.AddRange(suggestedMitigations);
                    }
                    // Set on both the error and the success path, so Wait returns either way.
                    waitLock.Set();
                });

                waitLock.Wait();
            }
        }

        private void UpdateTreatmentsList()
        {
            // A criterion at "All" matches everything; for example stage "All" and type "X" keeps
            // every treatment of type X whatever its stage.
            AddTreatments(allSuggestedTreatments.Where(sm =>
               (SelectedStage == allText || sm.mitigation_stage == SelectedStage) &&
                (SelectedType == allText || sm.mitigation_type == SelectedType))
            );
        }

        private void AddTreatments(IEnumerable<SuggestedMitigation> treatmentsToDisplay)
        {
            // Copied into a new list, so the bound collection is a fixed snapshot of the filter
            // result.
            Treatments = new List<SuggestedMitigation>(treatmentsToDisplay);
            OnPropertyChanged("Treatments");
        }

        public ICommand SelectTreatment
        {
            get
            {
                // The parameter is cast to SuggestedMitigation, and CloseWindow must have been
                // assigned before this runs, or invoking it throws.
                return new RelayCommand(
                    t =>
                    {
                        SelectedSuggestedMitigation = (SuggestedMitigation)t;
                        CloseWindow();
                    });
            }
        }
    }
}
