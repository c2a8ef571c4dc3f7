/*
 * Backs the properties tab of an existing issue: it loads the issue's details, offers priority,
 * status, topic-type and assignee choices, and sends each user edit back to the server. SetState
 * must run before any Current* property is read, because every getter and setter goes through the
 * issueDetails field that it fills. Each setter writes the local field first, then calls
 * UpdateTicketProperty with the server field name and Parent.AddComment as the callback. Status
 * and priority edits then ask the parent to refresh its tickets.
 */
using PluginResources.dataStructures;
using PluginResources.viewModels.helpers;
using repoInterface;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace PluginResources.viewModels.tabs
{
    class IssuePropertiesViewModel : TicketPropertiesViewModel
    {
        /// <summary>
        /// Set from the selected ticket's TicketDetails in SetState; null before that, so reading a
        /// Current* property earlier throws.
        /// </summary>
        private IssueDetails issueDetails;

        public ObservableCollection<DataProperties> Priorities { get; set; }
        public ObservableCollection<DataProperties> StatusList { get; set; }
        public ObservableCollection<DataProperties> TopicTypes { get; set; }

        /// <summary>
        /// Priority and status choices come from fixed DataProperties lists, while topic types
        /// start empty and are filled per namespace by UpdateTypes.
        /// </summary>
        public IssuePropertiesViewModel(StateManager stateManager) : base("Properties", stateManager)
        {
            Priorities = DataProperties.PriorityList();
            StatusList = DataProperties.StatusList();
            TopicTypes = new ObservableCollection<DataProperties>();
        }

        /// <summary>
        /// The base call stores the ticket and Namespace that the later steps read. The cast throws
        /// InvalidCastException if the details are not IssueDetails.
        /// </summary>
        override internal void SetState(Ticket ticket, Namespace nameSpace)
        {
            base.SetState(ticket, nameSpace);
            issueDetails = (IssueDetails)ticket.TicketDetails;
            UpdateJobs();
            UpdateTypes();
            FetchScreenshot();
        }

        /// <summary>
        /// Reuses the same collection instance, clearing and refilling it; with no namespace or no
        /// issue types it stays empty, and the notification is raised either way.
        /// </summary>
        private void UpdateTypes()
        {
            TopicTypes.Clear();
            if (Namespace != null && Namespace.IssueTypes != null)
            {
                foreach(string topicType in Namespace.IssueTypes)
                {
                    TopicTypes.Add(
                        new DataProperties()
                        {
                            Value = topicType,
                        }

                    );
                }
            }
            OnPropertyChanged("TopicTypes");
        }

        /// <summary>
        /// Null is ignored, and the base setter runs only when the value differs from the first
        /// assigned role (or none is assigned). CanChangeStatus is re-raised afterwards, since its
        /// result reads ticket.Assigned.
        /// </summary>
        public override DataProperties CurrentAssigned
        {
            get
            {
                return base.CurrentAssigned;
            }
            set
            {
                if (value != null)
                {
                    if (issueDetails.assigned_roles.Count == 0 || issueDetails.assigned_roles[0] != value.Value)
                    {

                        base.CurrentAssigned = value;
                        OnPropertyChanged("CanChangeStatus");
                    }
                }
            }
        }

        /// <summary>
        /// Matches topic_type exactly, with no case folding, and returns null when the list is
        /// empty or the issue has no type. A stored type missing from the namespace list is
        /// appended, so this getter can grow TopicTypes.
        /// </summary>
        public DataProperties CurrentTopicType
        {
            get
            {
                string typeValue = issueDetails.topic_type;
                DataProperties foundProperty = null;
                if (TopicTypes.Count > 0 && !string.IsNullOrEmpty(typeValue))
                {
                    foundProperty = TopicTypes.FirstOrDefault(
                        x => x.Value == typeValue
                    );

                    if (foundProperty == null)
                    {
                        foundProperty = new DataProperties()
                        { Value = typeValue };
                        TopicTypes.Add(foundProperty);
                    }
                }

                return foundProperty;
            }
            set
            {
                if (value != null && issueDetails.topic_type != value.Value)
                {
                    issueDetails.topic_type = value.Value;
                    OnPropertyChanged("CurrentTopicType");

                    issueDetails.UpdateTicketProperty(
                        stateManager,
                        Namespace.Model,
                        "topic_type",
                        value.Value,
                        Parent.AddComment
                    );

                }
            }
        }

        /// <summary>
        /// Matches in lower case, e.g. a stored "In Progress" is looked up as "in progress", and if
        /// it is absent it is appended to StatusList in that lower-case form.
        /// </summary>
        public DataProperties CurrentStatus
        {
            get
            {
                string statusValue = issueDetails.status;
                DataProperties foundProperty = null;
                if (StatusList.Count > 0 &&
                    !string.IsNullOrEmpty(statusValue)
                )
                {
                    statusValue = statusValue.ToLower();
                    foundProperty = StatusList.FirstOrDefault(
                        x => x.Value == statusValue
                    );

                    if (foundProperty == null)
                    {
                        foundProperty = new DataProperties()
                        { Value = statusValue };
                        StatusList.Add(foundProperty);
                    }
                }

                return foundProperty;
            }
            set
            {
                if (value != null && issueDetails.status != value.Value)
                {
                    issueDetails.status = value.Value;

                    // The first assigned role is read before and after the server call; if it
                    // differs afterwards, the ticket's assignee colour is recomputed from the
                    // namespace jobs.
                    string prevAssignedRole = issueDetails.assigned_roles.FirstOrDefault();

                    issueDetails.UpdateTicketProperty(
                        stateManager,
                        Namespace.Model,
                        "status",
                        value.Value,
                        Parent.AddComment
                    );

                    string newAssignedRole = issueDetails.assigned_roles.FirstOrDefault();

                    if (prevAssignedRole != newAssignedRole)
                    {
                        ticket.AssignedCol = Utility.DetermineJobColor(newAssignedRole, Namespace.Jobs);
                    }

                    // Refreshing tickets
                    Parent.Refresh();

                    // Both are raised only after the update, since the first assigned role may
                    // have changed with it.
                    OnPropertyChanged("CurrentStatus");
                    OnPropertyChanged("CurrentAssigned");
                }
            }
        }

        /// <summary>
        /// Same lookup as CurrentStatus: lower-cased, unmatched values appended to Priorities, and
        /// null when empty.
        /// </summary>
        public DataProperties CurrentPriority
        {
            get
            {
                string priorityValue = issueDetails.priority;
                DataProperties foundProperty = null;
                if (Priorities.Count > 0 &&
                    !string.IsNullOrEmpty(priorityValue)
                )
                {
                    priorityValue = priorityValue.ToLower();
                    foundProperty = Priorities.FirstOrDefault(
                        x => x.Value == priorityValue
                    );

                    if (foundProperty == null)
                    {
                        foundProperty = new DataProperties()
                        { Value = priorityValue };
                        Priorities.Add(foundProperty);
                    }
                }

                return foundProperty;

            }
            set
            {
                if (value != null && issueDetails.priority != value.Value)
                {
                    issueDetails.priority = value.Value;
                    OnPropertyChanged("CurrentPriority");

                    issueDetails.UpdateTicketProperty(
                        stateManager,
                        Namespace.Model,
                        "priority",
                        value.Value,
                        Parent.AddComment
                    );

                    // Refreshing tickets
                    Parent.Refresh();
                }
            }
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so owners always pass, and anyone else needs all
        /// three: the ticket assigned to their job, a status other than "closed", and comment
        /// rights. E.g. an assigned non-owner on a closed issue gets false.
        /// </summary>
        public bool CanChangeStatus
        {
            get
            {
                return HasOwnerPrivileges ||
                       ticket.Assigned == Namespace.userJob &&
                       issueDetails.status != "closed" &&
                       Namespace.Model.CanCommentTicket();

            }
        }
    }
}
