/*
 * Holds the draft values for an issue being created rather than loaded, and SetState resets them
 * to defaults each time it runs. Jobs and topic types are rebuilt from the namespace first,
 * because the default selections are then picked from those rebuilt lists. Most properties here
 * are plain auto-properties that raise no change notification, which is why SetState raises them
 * by name at the end.
 */
using PluginResources.dataStructures;
using PluginResources.helpers;
using repoInterface;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace PluginResources.viewModels.tabs
{
    class NewIssuePropertiesViewModel : TabViewModel
    {

        public NewIssuePropertiesViewModel() : base("Properties")
        {
            Priorities = DataProperties.PriorityList();
            StatusList = DataProperties.StatusList();
            TopicTypes = new ObservableCollection<DataProperties>();
            JobList = new ObservableCollection<DataProperties>();
        }

        override internal void SetState(Ticket ticket, Namespace nameSpace)
        {
            base.SetState(ticket, nameSpace);
            Description = string.Empty;
            // First throws InvalidOperationException if the fixed lists hold no "none" priority or
            // "open" status; these two calls sit outside the try below.
            CurrentPriority = Priorities.First(x => x.Value == "none");
            CurrentStatus = StatusList.First(x => x.Value == "open");
            CurrentAssigned = null;
            DueDate = string.Empty;
            IssueImgBase64 = null;
            Screenshot = null;
            if (Namespace != null)
            {
                UpdateJobs();
                UpdateTypes();
                // If no topic type equals "for information" when lower-cased, First throws and the
                // catch picks the first topic type or null, leaving CurrentAssigned null from
                // above. Otherwise the assignee defaults to the empty-valued "Unassigned" entry
                // that UpdateJobs appends.
                try
                {
                    CurrentTopicType = TopicTypes.First(x =>
                        x.Value.ToLower() == "for information"
                    );
                    CurrentAssigned = JobList.First(x => x.Value.ToLower() == string.Empty
                    );
                }
                catch (System.InvalidOperationException)
                {
                    CurrentTopicType = TopicTypes.Count > 0 ? TopicTypes[0] : null;
                }
            }
            // The auto-properties set above do not notify, so bound controls see the reset only
            // here.
            OnPropertyChanged("CurrentPriority");
            OnPropertyChanged("CurrentStatus");
            OnPropertyChanged("CurrentTopicType");
            OnPropertyChanged("CurrentAssigned");
            OnPropertyChanged("DueDate");
            OnPropertyChanged("Screenshot");
        }

        /// <summary>
        /// Adds one entry per job, keyed by its id with no label, then always appends an
        /// "Unassigned" entry with an empty value last, even when there are no jobs.
        /// </summary>
        private void UpdateJobs()
        {
            JobList.Clear();
            if (Namespace != null && Namespace.Jobs != null)
            {
                foreach (JobInfo j in Namespace.Jobs)
                {
                    JobList.Add(
                        new DataProperties()
                        {
                            Value = j._id,
                        }
                    );
                }
            }
            JobList.Add(
                new DataProperties()
                {
                    Label = "Unassigned",
                    Value = string.Empty,
                }
            );
            OnPropertyChanged("JobList");
        }

        private void UpdateTypes()
        {
            TopicTypes.Clear();
            if (Namespace != null && Namespace.IssueTypes != null)
            {
                foreach (string topicType in Namespace.IssueTypes)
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

        public string Description { get; set; }
        public ObservableCollection<DataProperties> Priorities { get; set; }
        public ObservableCollection<DataProperties> StatusList { get; set; }
        public ObservableCollection<DataProperties> TopicTypes { get; set; }
        public ObservableCollection<DataProperties> JobList { get; set; }

        public DataProperties CurrentAssigned { get; set; }
        public DataProperties CurrentTopicType { get; set; }
        public DataProperties CurrentStatus { get; set; }
        public DataProperties CurrentPriority { get; set; }
        public string DueDate { get; set; }
        public string IssueImgBase64 { get; set; }

        private BitmapImage screenshot;
        public BitmapImage Screenshot {
            get
            {
                return screenshot;
            }
            set
            {
                screenshot = value;
                OnPropertyChanged("Screenshot");
            }
        }

        private RelayCommand cmdRemoveScreenshot;
        public ICommand RemoveScreenshot
        {
            get
            {
                // Created on first access and then reused; running it clears both the encoded
                // image and the displayed bitmap.
                return cmdRemoveScreenshot ?? (cmdRemoveScreenshot = new RelayCommand(x =>
                {
                    IssueImgBase64 = null;
                    Screenshot = null;
                }));
            }
        }

        /// <summary>
        /// All three flags are constant true: the new-issue form applies no rights check, unlike
        /// CanChangeStatus in the issue view.
        /// </summary>
        public bool HasOwnerPrivileges
        {
            get
            {
                return true;
            }
        }

        public bool CanChangeStatus
        {
            get
            {
                return true;
            }
        }

        public bool HasBasicEditRights
        {
            get
            {
                return true;
            }
        }
    }
}
