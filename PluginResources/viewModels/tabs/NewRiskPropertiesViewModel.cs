/*
 * Holds the Risk tab's state for a new ticket. SetState blanks every field, rebuilds the job and
 * category choices from the namespace, and loads the dropdown option lists from
 * ns.MitigationCriteria. The category and five text setters write into the
 * SuggestionMitigationCriteria instance given to the constructor, so whoever holds that same
 * instance sees each edit at once. The likelihood and consequence setters announce the derived
 * LevelofRisk and RiskLevelColor. Most plain properties raise no notice of their own and rely on
 * SetState to announce them.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using PluginResources.dataStructures;
using PluginResources.helpers;
using PluginResources.viewModels.helpers;
using repoInterface;

namespace PluginResources.viewModels.tabs
{
    /// <summary>
    /// Risk tab for a new ticket; text and category entries are written straight through into the
    /// shared SuggestionMitigationCriteria so the treatment tab queries with them.
    /// </summary>
    internal class NewRiskPropertiesViewModel : TabViewModel
    {
        /// <summary>
        /// Held by reference and never replaced; the setters below change its fields in place
        /// rather than building a new criteria object.
        /// </summary>
        private readonly SuggestionMitigationCriteria suggestionMitigationCriteria;

        /// <summary>
        /// Both collections are created once here and only cleared and refilled afterwards, so
        /// views bound to Category and JobList keep the same instances.
        /// </summary>
        public NewRiskPropertiesViewModel(SuggestionMitigationCriteria suggestionMitigationCriteria) : base("Risk")
        {
            this.suggestionMitigationCriteria = suggestionMitigationCriteria;
            Category = new ObservableCollection<DataProperties>();
            JobList = new ObservableCollection<DataProperties>();
        }

        /// <summary>
        /// Resets every field to blank so a reused tab starts clean; setters copy these blanks into
        /// the shared criteria too.
        /// </summary>
        internal override void SetState(Ticket ticket, Namespace ns)
        {
            // UpdateJobs and UpdateCategories read the Namespace property, not the ns argument, so
            // they depend on what base.SetState leaves there.
            base.SetState(ticket, ns);
            // This goes through the setter, so criteria.category becomes null rather than an empty
            // string; the text fields below put empty strings into their criteria fields.
            CurrentCategory = null;
            Description = string.Empty;
            RiskFactor = string.Empty;
            AssociatedActivity = string.Empty;
            ElementType = string.Empty;
            ConstructionScope = string.Empty;
            Location = string.Empty;
            // Each level setter raises the LevelofRisk and RiskLevelColor notices, so the derived
            // risk shown updates with the reset.
            CurrentRiskLikelihood = Levels.VERY_LOW;
            CurrentConsequence = Levels.VERY_LOW;
            // RiskImage has no change notice of its own; Screenshot's setter raises one, and it is
            // raised again below.
            RiskImage = null;
            Screenshot = null;
            DueDate = string.Empty;

            // With a null ns, JobList, Category, CurrentAssigned and the five option lists all
            // keep whatever the previous SetState left in them.
            if (ns != null)
            {
                // UpdateJobs always appends an entry with an empty Value, so First finds the
                // "Unassigned" entry and does not throw.
                UpdateJobs();
                // Jobs are appended before the "Unassigned" entry, so a job whose _id is empty
                // would be matched first.
                CurrentAssigned = JobList.First(x => x.Value.ToLower() == string.Empty);

                UpdateCategories();
                FillMitigationCriteria(ns);
            }

            // Plain auto-properties raise no change notice, so the reset values are announced
            // here.
            OnPropertyChanged("CurrentCategory");
            OnPropertyChanged("CurrentAssigned");
            OnPropertyChanged("Screenshot");
            OnPropertyChanged("DueDate");
            OnPropertyChanged("Description");
            OnPropertyChanged("RiskFactor");
            OnPropertyChanged("AssociatedActivity");
            OnPropertyChanged("ElementType");
            OnPropertyChanged("ConstructionScope");
            OnPropertyChanged("Location");
            OnPropertyChanged("CurrentRiskLikelihood");
            OnPropertyChanged("CurrentConsequence");
        }

        /// <summary>
        /// The five option lists take the same List instances held by the namespace criteria; the
        /// notices are needed because these properties have plain private setters.
        /// ns.MitigationCriteria must not be null.
        /// </summary>
        private void FillMitigationCriteria(Namespace ns)
        {
            MitigationsCriteria mitigationsCriteria = ns.MitigationCriteria;
            AssociatedActivityList = mitigationsCriteria.associated_activity;
            RiskFactorList = mitigationsCriteria.risk_factor;
            LocationList = mitigationsCriteria.location_desc;
            ConstructionScopeList = mitigationsCriteria.scope;
            ElementTypeList = mitigationsCriteria.element;

            OnPropertyChanged("AssociatedActivityList");
            OnPropertyChanged("RiskFactorList");
            OnPropertyChanged("LocationList");
            OnPropertyChanged("ConstructionScopeList");
            OnPropertyChanged("ElementTypeList");
        }

        /// <summary>
        /// Rebuilds JobList with one entry per job id in namespace order and no Label, then
        /// "Unassigned" last. Example: jobs "a" and "b" give ["a", "b", "" labelled Unassigned].
        /// </summary>
        private void UpdateJobs()
        {
            JobList.Clear();
            if (Namespace != null && Namespace.Jobs != null)
            {
                foreach (JobInfo job in Namespace.Jobs)
                {
                    JobList.Add(new DataProperties
                    {
                        Value = job._id
                    });
                }
            }
            // Added even when the namespace has no jobs, so the list always holds at least this
            // entry.
            JobList.Add(new DataProperties
            {
                Value = string.Empty,
                Label = "Unassigned"
            });

            OnPropertyChanged("JobList");
        }

        /// <summary>
        /// Rebuilds Category with one entry per category name, each carrying only a Value and no
        /// Label.
        /// </summary>
        private void UpdateCategories()
        {
            Category.Clear();
            // Namespace.MitigationCriteria itself is dereferenced; only its category list is
            // checked for null.
            if (Namespace != null && Namespace.MitigationCriteria.category != null)
            {
                foreach (string name in Namespace.MitigationCriteria.category)
                {
                    Category.Add(new DataProperties
                    {
                        Value = name
                    });
                }
            }

            OnPropertyChanged("Category");
        }

        /// <summary>
        /// Plain auto-property; its change notice is raised only by SetState.
        /// </summary>
        public string Description { get; set; }

        #region RiskImage
        /// <summary>
        /// Cached so every read of RemoveScreenshot returns the same command instance.
        /// </summary>
        private RelayCommand cmdRemoveScreenshot;

         public ICommand RemoveScreenshot
        {
            get
            {
                return cmdRemoveScreenshot ?? (cmdRemoveScreenshot = new RelayCommand(
                    x =>
                    {
                        // Only Screenshot's setter raises a change notice here.
                        RiskImage = null;
                        Screenshot = null;
                    }));
            }
        }
        #endregion

        #region Status List
        public ObservableCollection<DataProperties> Category { get; set; }
        #endregion

        #region Assigned List
        public ObservableCollection<DataProperties> JobList { get; set; }
        #endregion

        /// <summary>
        /// Plain auto-property set by SetState, which then announces it.
        /// </summary>
        public DataProperties CurrentAssigned { get; set; }
        private DataProperties currentCategory;
        public DataProperties CurrentCategory
        {
            get { return currentCategory; }
            set
            {
                currentCategory = value;
                // A null category clears the criteria field rather than leaving the old value.
                suggestionMitigationCriteria.category = currentCategory?.Value;
            }
        }
        
        private Levels currentConsequence;
        /// <summary>
        /// The setter announces only the derived risk level and colour, not CurrentConsequence
        /// itself.
        /// </summary>
        public Levels CurrentConsequence
        {
            get { return currentConsequence; }
            set
            {
                currentConsequence = value;
                OnPropertyChanged("LevelofRisk");
                OnPropertyChanged("RiskLevelColor");
            }
        }

        private Levels currentRiskLikelihood;
        public Levels CurrentRiskLikelihood
        {
            get { return currentRiskLikelihood; }
            set
            {
                currentRiskLikelihood = value;
                OnPropertyChanged("LevelofRisk");
                OnPropertyChanged("RiskLevelColor");
            }
        }

        /// <summary>
        /// Derived from consequence and likelihood; both setters raise its change notice, so it has
        /// no backing field.
        /// </summary>
        public Levels LevelofRisk => RiskHelper.CalculateLevelOfRisk(CurrentConsequence, CurrentRiskLikelihood);

        /// <summary>
        /// Computed on each read; it relies on the LevelofRisk notices raised by the two level
        /// setters.
        /// </summary>
        public string RiskLevelColor => RiskHelper.GetRiskLevelColor(LevelofRisk);

        private string associatedActivity;
        public string AssociatedActivity
        {
            get { return associatedActivity; }
            set
            {
                associatedActivity = value;
                // Each text setter copies its value into one criteria field: Location goes to
                // location_desc, ElementType to element and ConstructionScope to scope.
                suggestionMitigationCriteria.associated_activity = value;
            }
        }

        private string riskFactor;
        public string RiskFactor
        {
            get { return riskFactor; }
            set
            {
                riskFactor = value;
                suggestionMitigationCriteria.risk_factor = value;
            }
        }

        private string location;
        public string Location
        {
            get { return location; }
            set
            {
                location = value;
                suggestionMitigationCriteria.location_desc = value;
            }
        }

        private string elementType;
        public string ElementType
        {
            get { return elementType; }
            set
            {
                elementType = value;
                suggestionMitigationCriteria.element = value;
            }
        }

        private string constructionScope;
        public string ConstructionScope
        {
            get { return constructionScope; }
            set
            {
                constructionScope = value;
                suggestionMitigationCriteria.scope = value;
            }
        }

        public string DueDate { get; set; }

        /// <summary>
        /// Null until a SetState with a non-null namespace fills them through
        /// FillMitigationCriteria.
        /// </summary>
        public List<string> AssociatedActivityList { get; private set; }

        public List<string> RiskFactorList { get; private set; }

        public List<string> LocationList { get; private set; }

        public List<string> ElementTypeList { get; private set; }

        public List<string> ConstructionScopeList { get; private set; }

        public string RiskImage { get; set; }

        private BitmapImage screenshot;
        public BitmapImage Screenshot
        {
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

        /// <summary>
        /// Always true in this tab, so edit controls stay enabled while creating a new risk.
        /// </summary>
        public bool HasOwnerPrivileges => true;

        /// <summary>
        /// Also constant, so basic edits are never restricted in this tab.
        /// </summary>
        public bool HasBasicEditRights => true;
    }
}
