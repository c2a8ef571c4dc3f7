/*
 * Hands the WPF designer fixed view models for the risk treatment, risk detail, issue details,
 * risk list, issue list and model select screens, with no controller or StateManager involved. The
 * two risk samples work out their level and colour through RiskHelper from fixed likelihood and
 * consequence values. The other samples fill their collections once in the constructor and then
 * only read them. Each IModelView sample returns a fixed title, hides the back button, leaves Back
 * null, allows log out and uses a white background.
 */
using PluginResources.helpers;
using PluginResources.viewModels.helpers;
using repoInterface;
using System.Collections.Generic;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using PluginResources.dataStructures;
using System.Windows.Media;

namespace PluginResources.viewModels.designTime
{
	/// <summary>
	/// Fixed sample data for the form designer. Every value is constant, so the bindings render
	/// without a server or a ticket.
	/// </summary>
	internal class RiskTreatmentStaticViewModel
	{
		/// <summary>
		/// Follows TreatedLevelofRisk, so changing either fixed level below changes both the
		/// computed level and this colour, with no other edit needed.
		/// </summary>
		public string RiskLevelColor
		{
			get { return RiskHelper.GetRiskLevelColor(TreatedLevelofRisk); }
		}

		public bool HasBasicEditRights
		{
			get { return true; }
		}

		public bool IsSuggestedTreatmentsControlVisible
		{
			get { return false; }
		}

		public bool IsDetailsTabEnabled
		{
			get { return true; }
		}

		/// <summary>
		/// The namespace is spelled out in full, and the status stays at this one member no matter
		/// what the other properties hold.
		/// </summary>
		public PluginResources.dataStructures.RiskLevels CurrentTreatmentStatus
		{
			get { return PluginResources.dataStructures.RiskLevels.REJECTED; }
		}
		public Levels CurrentTreatedRiskLikelihood
		{
			get { return Levels.MODERATE; }
		}

		public Levels CurrentTreatedRiskConsequence
		{
			get { return Levels.VERY_HIGH; }
		}

		/// <summary>
		/// Derived from the two fixed levels above, so the colour and the level always agree with
		/// each other.
		/// </summary>
		public Levels TreatedLevelofRisk
		{
			get { return RiskHelper.CalculateLevelOfRisk(CurrentTreatedRiskLikelihood, CurrentTreatedRiskConsequence); }
		}
	}


	/// <summary>
	/// Risk detail sample with both levels at HIGH. Because the two values are equal, the argument
	/// order used in LevelofRisk cannot change the result as the code stands now.
	/// </summary>
	internal class RiskDetailStaticViewModel
	{
		public string RiskLevelColor
		{
			get { return RiskHelper.GetRiskLevelColor(LevelofRisk); }
		}

		public bool HasBasicEditRights
		{
			get { return true; }
		}

		public PluginResources.dataStructures.Levels CurrentRiskLikelihood
		{
			get { return Levels.HIGH; }
		}
		public Levels CurrentConsequence
		{
			get { return Levels.HIGH; }
		}

		/// <summary>
		/// If one of the two levels is changed, the argument order can start to matter, so check
		/// the order RiskHelper expects before editing either value.
		/// </summary>
		public Levels LevelofRisk
		{
			// The arguments go in the reverse order from the treatment sample: consequence first,
			// then likelihood.
			get { return RiskHelper.CalculateLevelOfRisk(CurrentConsequence, CurrentRiskLikelihood); }
		}
    }

	internal class IssueDetailsStaticViewModel : ViewModelBase, IModelView
	{
		/// <summary>
		/// Only ModelName reads this field, and the constructor always sets it, so the "(No model)"
		/// fallback is never shown for this sample.
		/// </summary>
		private Model model;
		private Issue _issue;

		public IssueDetailsStaticViewModel()
		{
			// Sample model only; no request is made with it.
			model = new Model() { teamspace = "jordan", _id = "5da556e1-4f45-4b19-8564-f07447df1fe2", name = "Clinic_A", units = "m" };

			// Assigned through the Issue setter, so a change notification is raised during
			// construction. The created and due date fields share the same timestamp number.
			Issue = new Issue(
				new IssueDetails()
				{
					name = "This is Issue Title",
					number = 101,
					owner = "Jordan",
					created = 1580989632,
					desc = "This is a very weird issue that I can't figure out.",
					status = "low",
					due_date = 1580989632,
					topic_type = "VR"

				},
				null, "Jordan");
			IsDescShown = true;

			// The mix of link entries, file entries of several sizes and pending entries lets the
			// designer show every resource row style. The repeated ids only matter to designer
			// rendering.
			Resources = new List<ResourceEntry>() {
				new ResourceEntry(new Resource(){ _id = "000", link = "http://www.google.com", name = "Google Main Page" }),
				new ResourceEntry(new Resource(){ _id = "001", name ="Document 1", size=100}),
				new ResourceEntry(new Resource(){_id = "001", name ="Document 2", size=3000}),
				new ResourceEntry(new Resource(){ _id = "001", name ="Document 3", size=3145728}),
				new AddResourceEntry() { ResourceType = ResourceType.File, Name="File1", ResourceLocation="C:\\file1.jpg", IsBusy = true },
				new AddResourceEntry() {  Name="Link1", ResourceLocation="http://google.com" } 
			};
		}

		public string ModelName
		{
			get
			{
				return model != null ? model.name : "(No model)";
			}
		}

		public Issue Issue
		{
			get
			{
				return _issue;
			}
			set
			{
				// The comparison is by reference: assigning the same instance again raises
				// nothing, while any different instance, even one with equal contents, raises a
				// notification.
				if (_issue != value)
				{
					_issue = value;
					OnPropertyChanged("Issue");
				}
			}
		}
		/// <summary>
		/// A plain List, so adding or removing entries after binding will not update the view; only
		/// assigning a new list to the property is noticed.
		/// </summary>
		public List<ResourceEntry> Resources
		{
			get;
			set;
		}

		/// <summary>
		/// Never assigned, so it stays null in the designer.
		/// </summary>
		public ObservableCollection<Comment> Comments
		{
			get;
		}


		#region IModel Implementation

		public string Title
		{
			get
			{
				return "Issue List";
			}
		}

		public bool IsDescShown
		{
			get;
			set;
		}

		/// <summary>
		/// Always the opposite of IsDescShown. It raises no change notification of its own, because
		/// IsDescShown never changes after construction.
		/// </summary>
		public bool IsDescHidden
		{
			get
			{
				return !IsDescShown;
			}
		}

		public bool DisplayBackButton
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Null matches DisplayBackButton being false, so no button exists that could invoke it.
		/// </summary>
		public ICommand Back
		{
			get
			{
				return null;
			}
		}

		public bool CanLogOut
		{
			get
			{
				return true;
			}
		}

		public Brush BackgroundColor
		{
			get
			{
				return System.Windows.Media.Brushes.White;
			}
		}

		#endregion


	}

	/// <summary>
	/// Risk list sample. Its three risks are built once and exposed through TicketList, while
	/// IssuesListStaticViewModel exposes its issues through IssueList.
	/// </summary>
	internal class RisksListStaticViewModel : ViewModelBase, IModelView
	{
		private Model model;
		private readonly ObservableCollection<Risk> _riskList;

		public RisksListStaticViewModel()
		{
			model = new Model();
			model.teamspace = "jordan";
			model._id = "5da556e1-4f45-4b19-8564-f07447df1fe2";
			model.name = "Clinic_A";

			_riskList = new ObservableCollection<Risk>(new Risk[]
			{
				CreateRisk("This is complicated", "Apple", 1580397169, "This is a very complicated issue", "open"),
				CreateRisk("This is too complicated", "Pear", 1580394169, "Help me...", "in progress"),
				CreateRisk("This is too complicated with a very very very very very long title", "Pear", 1580394169, "Help me...", "for approval")
			}
			);

		}

		/// <summary>
		/// The status argument is accepted but not placed on the risk details.
		/// </summary>
		private Risk CreateRisk(string title, string owner, long date, string desc, string status)
		{
			// Unlike CreateIssue, no number or status is set on the details, so each risk keeps
			// whatever defaults RiskDetails gives those fields.
			return new Risk(
				new RiskDetails()
				{
					name = title,
					owner = owner,
					created = date,
					desc = desc,
				}, null, "jordan");
		}

		public string ModelName
		{
			get
			{
				return model != null ? model.name : "(No model)";
			}
		}

		/// <summary>
		/// Returns the same readonly collection on every read, so all bindings share one instance.
		/// </summary>
		public ObservableCollection<Risk> TicketList
		{
			get
			{
				return _riskList;
			}
		}

		#region IModel Implementation

		public string Title
		{
			get
			{
				return "Risk List";
			}
		}

		public bool DisplayBackButton
		{
			get
			{
				return false;
			}
		}

		public ICommand Back
		{
			get
			{
				return null;
			}
		}

		public bool CanLogOut
		{
			get
			{
				return true;
			}
		}

		public Brush BackgroundColor
		{
			get
			{
				return System.Windows.Media.Brushes.White;
			}
		}

		#endregion


	}

	internal class IssuesListStaticViewModel : ViewModelBase, IModelView
	{
		private Model model;
		private readonly ObservableCollection<Issue> _issueList;

		public IssuesListStaticViewModel()
		{
			model = new Model();
			model.teamspace = "jordan";
			model._id = "5da556e1-4f45-4b19-8564-f07447df1fe2";
			model.name = "Clinic_A";
			
			// The numbers 1, 10 and 100 give different digit widths, and the last title is very
			// long, so the designer shows how the list handles overflow.
			_issueList = new ObservableCollection<Issue>(new Issue[]
			{
				CreateIssue(1, "This is complicated", "Apple", 1580397169, "This is a very complicated issue", "open"),
				CreateIssue(10, "This is too complicated", "Pear", 1580394169, "Help me...", "in progress"),
				CreateIssue(100, "This is too complicated with a very very very very very long title", "Pear", 1580394169, "Help me...", "for approval")
			}
			);

		}

		/// <summary>
		/// Places both num and status on the details, so the list sample shows numbers and status
		/// text that the risk sample lacks.
		/// </summary>
		private Issue CreateIssue(int num, string title, string owner, long date, string desc, string status)
		{
			return new Issue(
				new IssueDetails()
				{
					name = title,
					number = num,
					owner = owner,
					created = date,
					desc = desc,
					status = status,
				}, null, "jordan");
		}

		public string ModelName
		{
			get
			{
				return model != null ? model.name : "(No model)";
			}
		}

		public ObservableCollection<Issue> IssueList
		{
			get
			{
				return _issueList;
			}
		}

		#region IModel Implementation

		public string Title
		{
			get
			{
				return "Issue List";
			}
		}

		public bool DisplayBackButton
		{
			get
			{
				return false;
			}
		}

		public ICommand Back
		{
			get
			{
				return null;
			}
		}

		public bool CanLogOut
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Of the samples here, only this issue list sample exposes a TicketType.
		/// </summary>
		public string TicketType => "Issue";

		public System.Windows.Media.Brush BackgroundColor
		{
			get
			{
				return System.Windows.Media.Brushes.White;
			}
		}

		#endregion

	}

	/// <summary>
	/// Model select sample holding a single teamspace with no projects, so the designer shows a
	/// teamspace row whose project list is empty.
	/// </summary>
	internal class ModelSelectStaticViewModel : ViewModelBase, IModelView
    {
        public class TeamspaceInfoStatic : ViewModelBase
        {
            /// <summary>
            /// Avatar is never set and stays null.
            /// </summary>
            internal TeamspaceInfoStatic(string name, List<Project> projects)
            {
                Name = name;
                // The ObservableCollection constructor copies the items, so later changes to the
                // list passed in are not seen here.
                Projects = new ObservableCollection<Project>(projects);
            }

            public string Name { get; private set; }
            public BitmapImage Avatar { get; private set; }
            
            public ObservableCollection<Project> Projects { get; private set; }

        }

        public ModelSelectStaticViewModel()
        {
            TeamspaceList = new ObservableCollection<TeamspaceInfoStatic>(new TeamspaceInfoStatic[]
            {
                new ModelSelectStaticViewModel.TeamspaceInfoStatic("Ts 1", new List<Project>())
            }
            );

        }

        public bool DisplayBackButton
        {
            get
            {
                return false;
            }
        }

        public ICommand Back
        {
            get
            {
                return null;
            }
        }

        public string Title
        {
            get
            {
                return "Model Select";
            }
        }

        /// <summary>
        /// An auto-property with a public setter that raises no change notification, so a bound
        /// view will not notice a new collection assigned after binding.
        /// </summary>
        public ObservableCollection<TeamspaceInfoStatic> TeamspaceList { get; set; }

        public bool CanLogOut
        {
            get
            {
                return true;
            }
        }

        public Brush BackgroundColor
        {
            get
            {
                return System.Windows.Media.Brushes.White;
            }
        }
    }
}
