/*
 * Lists a model's issues by fetching issue records from the server, wrapping each in an Issue, and
 * showing the subset that passes the active filter chips. The base class drives the sequence
 * through SetNamespace. It first calls GetTeamSpaceData, which blocks until the teamspace's topic
 * types arrive. Next, ReloadChips builds chips from those types and from the namespace jobs.
 * Finally, LoadTickets runs, and its server callback hands the results to ConvertIssues through
 * BeginInvoke. The IssueFilterManager created in the constructor holds the filter state that the
 * chips toggle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PluginResources.dataStructures;
using PluginResources.helpers;
using repoInterface;
using PluginResources.helpers.issueSorter;
using System.Threading;
using System.Windows.Controls;
using PluginResources.viewModels.helpers;
using PluginResources.helpers.ticketFilter;

namespace PluginResources.viewModels
{
    class IssuesListViewModel : TicketsListViewModelBase
    {
        /// <summary>
        /// Namespace is null until SetNamespace runs, so the title reads "Loading..." before then.
        /// </summary>
        public override string Title
        {
            get
            {
                if (Namespace != null)
                {
                    return Namespace.Model.name + "/Issue List";
                }
                return "Loading...";
            }
        }

        public override string TicketType => "Issue";

        public IssuesListViewModel(StateManager stateManager) : base(stateManager)
        {
            // The base constructor leaves filterManager unset, so each subclass picks its own
            // manager here; ReloadChips and UpdateDisplayedTickets both depend on it.
            filterManager = new IssueFilterManager();
        }

        /// <summary>
        /// Converts retrieved ticket objects into <c>Issue</c>s to be displayed in the UI.
        /// </summary>
        /// <param name="data">An array of ticket objects fetched from the server using <c>GetIssuesList</c>.</param>
        internal void ConvertIssues(List<IssueDetails> data)
        {
            // The previous list is cleared first, so a load replaces tickets rather than appending
            // them. With null data the list is emptied but UpdateDisplayedTickets is not called,
            // so TicketsList keeps its earlier contents.
            fullTicketsList.Clear();
            if(data != null)
            {
                foreach(var info in data)
                {
                    // Each Issue gets the namespace jobs and the current username, and its
                    // thumbnail download starts here and fills in later.
                    Issue issue = new Issue(info, Namespace.Jobs, stateManager.Controller.GetUsername());
                    fullTicketsList.Add(issue);
                    FetchThumbnail(issue);
                }
                UpdateDisplayedTickets();
            }
        }

        /// <summary>
        /// Get issues list, and convert to Desktop plugin Issue object.
        /// </summary>
        protected override void LoadTickets()
        {
            stateManager.Controller.GetIssuesList(Namespace.Model, 
                (issuesInfo, ex) =>
                {
                    // On error only the message is shown; ConvertIssues is not reached and the
                    // current list stays as it was.
                    if (ex != null)
                    {
                        Utility.ShowError("Failed to fetch issue list", "Server Error", ex);
                    }
                    else
                    {
                        BeginInvoke(() =>
                        {
                            ConvertIssues(issuesInfo);
                        });
                    }
                }
            );
        }

        protected override void ReloadChips()
        {
            // Filters are cleared before the chips are rebuilt so that only the defaults checked
            // below are active afterwards.
            filterManager.ClearFilters();
            FilterChips.Clear();
            foreach (var status in DataProperties.StatusList())
            {
                FilterChip chip = new FilterChip(FilterProperty.Status, status.Value, status.Label);
                FilterChips.Add(chip);
                // Every status except "closed" and "void" starts checked and is registered as an
                // active filter, so a fresh list hides closed and void issues.
                if (chip.FilterValue != "closed" && chip.FilterValue != "void")
                {
                    chip.IsChecked = true;
                    filterManager.UpdateFilter(chip.FilterProperty, chip.FilterValue, true);

                }
            }
            foreach (DataProperties p in DataProperties.PriorityList())
            {
                // Priority chips are offered but start unchecked.
                FilterChip priorityChip = new FilterChip(FilterProperty.Priority, p.Value, p.Label);
                FilterChips.Add(priorityChip);
            }
            // IssueTypes is filled by GetTeamSpaceData, which SetNamespace calls before this
            // method; if that request failed, IssueTypes can be null and no type chips are added.
            if (Namespace.IssueTypes != null)
            {
                foreach (string type in Namespace.IssueTypes)
                {
                    FilterChip chip = new FilterChip(FilterProperty.Type, type);
                    FilterChips.Add(chip);
                }
            }
            if (Namespace.Jobs != null)
            {
                foreach (JobInfo job in Namespace.Jobs)
                {
                    // Each job yields two chips, one to filter by assignee and one by creator, so
                    // 4 jobs give 8 chips.
                    FilterChip assignee = new FilterChip(FilterProperty.AssignedTo, job._id);
                    FilterChip creator = new FilterChip(FilterProperty.CreatedBy, job._id);
                    FilterChips.Add(assignee);
                    FilterChips.Add(creator);
                }
            }
            //Add in the option for unassigned
            FilterChip unassigned = new FilterChip(FilterProperty.AssignedTo, "Unassigned");
            FilterChips.Add(unassigned);
            //Add in dates
            DateFilterChip dateFrom = new DateFilterChip(FilterProperty.DateFrom, "From");
            // Date chips start unchecked; FilterChipDateChanged in the base class activates them
            // once a date is set.
            DateFilterChip dateTo = new DateFilterChip(FilterProperty.DateTo, "To");
            FilterChips.Add(dateFrom);
            FilterChips.Add(dateTo);
        }

        protected override void GetTeamSpaceData(Model model)
        {
            // The wait handle makes this method synchronous: Wait blocks the calling thread until
            // the callback calls Set, which it does in both the error and the success branch.
            using(ManualResetEventSlim tsSettingWait = new ManualResetEventSlim(false))
            {
                stateManager.Controller.GetTeamspaceSetting(model.teamspace,
                    (setting, ex) =>
                    {
                        if (ex != null)
                        {
                            Utility.ShowError("Failed to get user's job", "Server Error", ex);
                        }
                        else
                        {
                            Namespace.IssueTypes = setting.topicTypes;
                        }
                        tsSettingWait.Set();
                    }
                );
                tsSettingWait.Wait();
            }
            
        }

    }
}
