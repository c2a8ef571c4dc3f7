/*
 * Lists a model's risks in the same pattern as the issue list. GetTeamSpaceData blocks until the
 * teamspace's mitigation criteria arrive, and ReloadChips then builds filter chips from those
 * criteria, the risk levels and the namespace jobs. LoadTickets fetches risk records, and its
 * callback passes them to ConvertRisks through BeginInvoke. ConvertRisks wraps each record in a
 * Risk, starts its thumbnail download and refreshes the filtered view. The RiskFilterManager set
 * in the constructor holds which chips are active.
 */
using PluginResources.dataStructures;
using PluginResources.helpers;
using PluginResources.helpers.ticketFilter;
using PluginResources.viewModels.helpers;
using repoInterface;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Controls;

namespace PluginResources.viewModels
{
    class RisksListViewModel : TicketsListViewModelBase
    {
        public override string Title
        {
            get
            {
                // Before SetNamespace assigns Namespace there is no model name to show.
                if (Namespace != null)
                {
                    return Namespace.Model.name + "/SafetiBase";
                }
                return "Loading...";
            }
        }

        public override string TicketType => "Risk";

        public RisksListViewModel(StateManager stateManager) : base(stateManager)
        {
            // Assigned here because the base class needs a filter manager but does not choose one.
            filterManager = new RiskFilterManager();
        }

        /// <summary>
        /// Converts retrieved risk objects into <c>Risk</c>s to be displayed in the UI.
        /// </summary>
        /// <param name="data">An array of ticket objects fetched from the server using <c>GetRisksList</c>.</param>
        internal void ConvertRisks(List<RiskDetails> data)
        {
            // Clearing first makes each load a full replacement; null data leaves the list empty
            // without refreshing TicketsList.
            fullTicketsList.Clear();
            if (data != null)
            {
                foreach (var info in data)
                {
                    // The thumbnail download is not awaited; the image appears on the Risk when
                    // its callback completes.
                    Risk risk = new Risk(info, Namespace.Jobs, stateManager.Controller.GetUsername());
                    fullTicketsList.Add(risk);
                    FetchThumbnail(risk);
                }
                UpdateDisplayedTickets();
            }
        }

        /// <summary>
        /// Get risks list, and convert to Desktop plugin Risk object.
        /// </summary>
        protected override void LoadTickets()
        {
            stateManager.Controller.GetRisksList(Namespace.Model,
                (riskInfo, ex) =>
                {
                    if (ex != null)
                    {
                        // On failure the existing risks stay on screen because ConvertRisks is not
                        // reached.
                        Utility.ShowError("Failed to fetch risk list", "Server Error", ex);
                    }
                    else
                    {
                        BeginInvoke(() =>
                        {
                            ConvertRisks(riskInfo);
                        });
                    }
                }
            );
        }

        protected override void ReloadChips()
        {
            filterManager.ClearFilters();
            FilterChips.Clear();
            // MitigationCriteria comes from GetTeamSpaceData and is null if that request failed,
            // in which case no category chips are created.
            if(Namespace.MitigationCriteria != null)
            {
                foreach(string category in Namespace.MitigationCriteria.category)
                {
                    FilterChip categories = new FilterChip(FilterProperty.Category, category);
                    FilterChips.Add(categories);
                }
            }
            
            // Risks at the fully agreed and void mitigation levels are hidden by default: their
            // chips are created but left unchecked.
            var hiddenByDefault = new List<string>() { RiskHelper.GetRiskLevelString(RiskLevels.AGREED_FULLY), RiskHelper.GetRiskLevelString(RiskLevels.VOID) };
            foreach (string mitigationLevel in RiskHelper.GetRiskLevelStrings<RiskLevels>())
            {
                FilterChip statusChip = new FilterChip(FilterProperty.MitigationStatus, mitigationLevel);
                FilterChips.Add(statusChip);
                // Every other mitigation level is checked and added to the filter, so only those
                // risks show after a reload.
                if(hiddenByDefault.Any(m => m == mitigationLevel) == false)
                {
                    statusChip.IsChecked = true;
                    filterManager.UpdateFilter(statusChip.FilterProperty, statusChip.FilterValue, true);
                }
            }
            if (Namespace.Jobs != null)
            {
                foreach (JobInfo job in Namespace.Jobs)
                {
                    FilterChip created = new FilterChip(FilterProperty.CreatedBy, job._id);
                    FilterChip owners = new FilterChip(FilterProperty.RiskOwner, job._id);
                    FilterChips.Add(created);
                    FilterChips.Add(owners);
                }
            }
            //Add in the option for unassigned
            FilterChip unassigned = new FilterChip(FilterProperty.RiskOwner, "Unassigned");
            FilterChips.Add(unassigned);
            // These seven level-based properties all use the same set of level strings.
            var levels = new FilterProperty[] { FilterProperty.RiskLikelihood, FilterProperty.RiskConsequence, FilterProperty.LevelOfRisk,
                FilterProperty.ResidualLikelihood, FilterProperty.ResidualConsequence, FilterProperty.ResidualLevelOfRisk, FilterProperty.OverallLevelOfRisk };
            // Produces one chip per level per property, all unchecked: with 5 level strings this
            // loop adds 35 chips.
            foreach(string level in RiskHelper.GetRiskLevelStrings<Levels>())
            {
                foreach(FilterProperty levelProperty in levels)
                {
                    FilterChip riskLevels = new FilterChip(levelProperty, level);
                    FilterChips.Add(riskLevels);
                }
            }
        }

        protected override void GetTeamSpaceData(Model model)
        {
            // Blocks the caller until the mitigation criteria callback runs. Set is called on both
            // error and success, so the wait ends either way, and the using block disposes the
            // handle only after Wait returns.
            using (ManualResetEventSlim tsSettingWait = new ManualResetEventSlim(false))
            {
                stateManager.Controller.GetMitigationCriteria(model.teamspace,
                   (criteria, ex) =>
                   {
                       if (ex != null)
                       {
                           Utility.ShowError("Failed to get mitigations criteria", "Server Error", ex);
                       } else
                       {
                           Namespace.MitigationCriteria = criteria;
                       }
                       tsSettingWait.Set();
                   }
                );
                tsSettingWait.Wait();
            }
        }
    }
}
