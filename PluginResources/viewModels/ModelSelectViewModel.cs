/*
 * Drives a three-level picker where the user chooses a teamspace, then one of its projects, then a
 * model, and passes the chosen model to the state manager. Each level keeps an unfiltered private
 * list that server callbacks fill. ApplySearchFilter copies the items that match the search text,
 * and optionally only starred models, into the observable list of the deepest selected level.
 * Assigning CurrentTS or CurrentProj fetches the next level and then calls OnStateUpdated, whose
 * reset of SearchField repopulates the visible list. The list fetches block the calling thread on
 * a ManualResetEventSlim until the controller's callback has run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PluginResources.helpers;
using repoInterface;

namespace PluginResources.viewModels
{
	/// <summary>
	/// A view that allows the user to navigate to a specific model in their account
	/// </summary>
	internal class ModelSelectViewModel : ViewModelBase, IModelView
	{
		private ICommand cmdSelectModel;
		private ICommand cmdTeamspaceSelected;
		private ICommand cmdProjectSelected;
		private ICommand cmdRemoveLastSelected;
		private ICommand cmdUpdateSearchFilter;
		private ICommand cmdRefreshData;
		private ICommand cmdToggleStarredModels;
		private ICommand cmdUpdateStarredModel;

		private readonly dataStructures.StateManager stateManager;
		private readonly List<IDisplayItems> _tsList; //private actual list of teamspaces without search filtering
		private readonly List<IDisplayItems> _projList; //private actual list of projects without search filtering
		private readonly List<IDisplayItems> _modelList; //private actual list of models without search filtering
		/// <summary>
		/// Collects the selected teamspace's jobs, users and risk categories, then the chosen
		/// model, and is handed to GoToTicketsList when a model is selected.
		/// </summary>
		private dataStructures.Namespace nameSpace;
		private TeamspaceInfo currentTeamspace;
		private ProjectInfo currentProject;
		/// <summary>
		/// When false, federations are neither requested nor listed, so the model level shows
		/// containers only.
		/// </summary>
		private bool showFederations;
		private string searchField;
		/// <summary>
		/// Set to false while a fetch is running so the RefreshData command cannot execute.
		/// </summary>
		private bool canRefresh = true;

		public ModelSelectViewModel(dataStructures.StateManager manager, bool showFederations = true)
		{
			stateManager = manager;
			this.showFederations = showFederations;
			nameSpace = new dataStructures.Namespace();
			_tsList = new List<IDisplayItems>();
			_projList = new List<IDisplayItems>();
			_modelList = new List<IDisplayItems>();
			TeamspaceList = new ObservableCollection<IDisplayItems>();
			ProjectList = new ObservableCollection<IDisplayItems>();
			ModelList = new ObservableCollection<IDisplayItems>();
		}

		private void ApplySearchFilter()
		{
			// The level follows the selection: a selected project means models, otherwise a
			// selected teamspace means projects, otherwise teamspaces.
			var currentDisplayList = ProjectSelected ? ModelList : (TeamspaceSelected ? ProjectList : TeamspaceList);
			var baseListToUse = ProjectSelected ? _modelList : (TeamspaceSelected ? _projList : _tsList);
			currentDisplayList.Clear();
			// An empty search keeps every item; otherwise matching is a case-insensitive substring
			// test on Name, so "arch" matches "Architecture".
			var searchEmpty = SearchField == string.Empty;
			var searchFieldLowCase = SearchField.ToLower();
			baseListToUse.ForEach(item =>
			{
				if (searchEmpty || item.Name.ToLower().Contains(searchFieldLowCase))
				{
					// Teamspaces and projects always report HasStarredItems, so starred-only mode
					// in practice hides only models that are not favourites.
					if (ShowStarredModelsOnly)
					{
						if (item.HasStarredItems()) { currentDisplayList.Add(item); }
					}
					else
					{
						currentDisplayList.Add(item);
					}
				}
			});
			// All three lists are notified because which one was repopulated depends on the
			// current level.
			OnPropertyChanged(nameof(TeamspaceList));
			OnPropertyChanged(nameof(ProjectList));
			OnPropertyChanged(nameof(ModelList));
		}

		/// <summary>
		/// Reloads from the top level: all three raw lists are emptied, so projects and models are
		/// fetched again only through SetViewAfterRefresh. The wait ends as soon as the callback
		/// starts, while list building, avatar requests and view restoration run later through
		/// BeginInvoke.
		/// </summary>
		internal void FetchTeamspacesList(bool loadLastView = true)
		{
			CanRefresh = false;
			_tsList.Clear();
			_projList.Clear();
			_modelList.Clear();
			using (var waitLock = new ManualResetEventSlim(false))
			{
				stateManager.Controller.GetTeamspaceList(
					(List<Teamspace> teamspaceList, RepoWebClientException ex) =>
					{
						// Released before the UI work is queued, so the caller is unblocked once
						// the response arrives, not after the list is built.
						waitLock.Set();

						BeginInvoke(() =>
						{
							if (ex != null)
								Utility.ShowError("Failed to fetch teamspaces", "Unexpected Error", ex);

							else if (teamspaceList != null)
							{
								foreach (var ts in teamspaceList)
								{
									// A teamspace without projects gets an empty list so
									// FetchProjectList can later clear and refill it.
									if (ts.projects == null)
										ts.projects = new List<Project>();

									var tsInfo = new TeamspaceInfo(ts);

									_tsList.Add(tsInfo);

									// Avatars load independently: each starts as the default image
									// and is replaced when its stream arrives, with the bitmap
									// built on the UI thread; a null stream keeps the default.
									stateManager.Controller.GetTeamspaceImage(ts.name, (Stream stream, RepoWebClientException ex1) =>
									{
										if (stream != null)
										{
											byte[] bytes = Utility.StreamToBytes(stream);
											BeginInvoke(() =>
											{
												tsInfo.Avatar = Utility.BytesToBitImage(bytes);
											});
										}
									});
								}
							}

							// Runs after an error too, so the selection is still reset and, when
							// requested, restored from the new lists.
							SetViewAfterRefresh(loadLastView);
							CanRefresh = true;
						});
					});

				waitLock.Wait();
			}
		}

		/// <summary>
		/// Requires CurrentTS. All work runs inside the callback before the lock is released, so
		/// _projList is complete when this returns; on error it stays empty and the teamspace's own
		/// project list is left unchanged.
		/// </summary>
		internal void FetchProjectList(bool loadLastView = true)
		{
			CanRefresh = false;
			_projList.Clear();
			_modelList.Clear();
			using (var waitLock = new ManualResetEventSlim(false))
			{
				stateManager.Controller.GetProjectList(CurrentTS._ts.name,
					(List<repoInterface.Project> projectList, RepoWebClientException ex) =>
					{
						if (ex != null)
							Utility.ShowError("Failed to fetch projects", "Unexpected Error", ex);

						else if (projectList != null)
						{
							CurrentTS._ts.projects.Clear();
							CurrentTS._ts.projects.AddRange(projectList);
							CurrentTS._ts.projects.Sort(new ProjectCompare());

							foreach (var proj in CurrentTS._ts.projects)
							{
								// Null model lists become empty ones so FetchModelList can clear
								// and refill them, and each project is stamped with its teamspace
								// name, which the model requests use.
								proj.containers = proj.containers ?? new List<Model>();
								proj.federations = proj.federations ?? new List<Model>();
								proj.teamspace = CurrentTS._ts.name;
								_projList.Add(new ProjectInfo(proj));
							}
						}

						CanRefresh = true;
						waitLock.Set();
					});

				waitLock.Wait();
			}
		}

		/// <summary>
		/// Sends the federation request (when required) and the container request together, then
		/// blocks until both have signalled before passing both lists to callback on this thread. A
		/// failed or null result contributes an empty list.
		/// </summary>
		private void InitializeModels(string teamspaceName, string projectId, bool isFederationRequired, Action<List<Model>, List<Model>> callback)
		{
			var containers = new List<repoInterface.Model>();
			var federations = new List<repoInterface.Model>();
			var waitLockContainer = new ManualResetEventSlim(false);
			var waitLockFederation = new ManualResetEventSlim(false);

			//If federations are required fetch them first
			if (isFederationRequired)
			{
				stateManager.Controller.GetFederationList(teamspaceName, projectId, (federationModelList, ex) =>
				{
					if (ex != null)
					{
						Utility.ShowError("Failed to fetch federations", "Unexpected Error", ex);
					}
					else if (federationModelList != null)
					{
						federations = federationModelList;
					}

					waitLockFederation.Set();
				});
			}
			else
			{
				// Signalled at once when federations are not wanted, so the wait below falls
				// straight through.
				waitLockFederation.Set();
			}
			//Fetch Containers
			stateManager.Controller.GetContainerList(CurrentProj._proj.teamspace, CurrentProj._proj._id, (containerModelList, ex) =>
			{
				if (ex != null)
				{
					Utility.ShowError("Failed to fetch containers", "Unexpected Error", ex);
				}
				else if (containerModelList != null)
				{
					containers = containerModelList;
				}

				waitLockContainer.Set();
			});
			waitLockFederation.Wait();
			waitLockFederation.Dispose();
			waitLockContainer.Wait();
			waitLockContainer.Dispose();

			callback(containers, federations);
		}

		/// <summary>
		/// Each model is wrapped and appended to _modelList immediately, and its details are filled
		/// in whenever its stats callback arrives, without waiting. A failed stats request leaves
		/// the entry with no details and LastUpdated at 0.
		/// </summary>
		private void InitializeModelsDetail(bool isAdmin, List<Model> modelList)
		{
			foreach (var item in modelList)
			{
				item.isAdmin = isAdmin;
				var currentModel = new ModelInfo(item, CurrentProj._proj._id, item.isFederation)
				{ LastUpdated = 0, IsFavourite = item.isFavourite };
				_modelList.Add(currentModel);
				stateManager.Controller.GetModelStat(item, (ModelStat modelStatData, RepoWebClientException exSet) =>
				{
					if (exSet != null)
					{
						Utility.ShowError("Failed to fetch model stats", "Server Error", exSet);
						return;
					}
					currentModel._model.units = modelStatData.unit;
					if (item.isFederation)
					{
						// A federation shows a container count, so three linked containers give "3
						// containers"; a container shows its latest revision name, or "(no name)"
						// when that is empty, plus its timestamp.
						currentModel.ModelDetails = (modelStatData.containers?.Count() ?? 0) + " containers";
					}
					else
					{
						currentModel.ModelDetails = string.IsNullOrEmpty(modelStatData.revisions.latestRevision) ? "(no name)" : modelStatData.revisions.latestRevision;
						currentModel.LastUpdated = modelStatData.revisions.lastUpdated;
					}
				});
			}
		}

		/// <summary>
		/// Requires CurrentProj and CurrentTS. InitializeModels blocks and calls its callback
		/// synchronously, so the project's lists have already been replaced when the sorting below
		/// runs.
		/// </summary>
		internal void FetchModelList(bool loadLastView = true)
		{
			CanRefresh = false;
			_modelList.Clear();
			InitializeModels(CurrentProj._proj.teamspace, CurrentProj._proj._id, showFederations,
				(List<Model> conainerList, List<Model> federationList) =>
				{
					CurrentProj._proj.containers.Clear();
					CurrentProj._proj.containers.AddRange(conainerList);

					CurrentProj._proj.federations.Clear();
					CurrentProj._proj.federations.AddRange(federationList);
				});
			// A model is treated as admin-editable if the user is admin of either the project or
			// the teamspace.
			var isAdmin = CurrentProj._proj.isAdmin || CurrentTS._ts.isAdmin;
			var sorter = new ModelCompare();
			// Federations are added before containers, so they head the unfiltered list, and each
			// group is sorted by ModelCompare.
			if (showFederations)
			{
				CurrentProj._proj.federations.Sort(sorter);
				InitializeModelsDetail(isAdmin, CurrentProj._proj.federations);
			}
			CurrentProj._proj.containers.Sort(sorter);
			InitializeModelsDetail(isAdmin, CurrentProj._proj.containers);
			CanRefresh = true;
		}

		/// <summary>
		/// Clearing both selections resets the view to teamspaces, and each restore re-runs that
		/// level's fetch through the property setters. With teamspace "A", project "p1" and search
		/// "wall": if both still exist, the view returns to A's models and "wall" is reapplied. If
		/// "p1" is gone, the view stops at A's projects and the search stays empty.
		/// </summary>
		private void SetViewAfterRefresh(bool loadLastView = true)
		{
			var currSearch = SearchField; //Preserving the last search
			var tsNameBeforeRefresh = CurrentTS?.Name; //Saving the teamspace state before setting to null
			var projectIdBeforeRefresh = CurrentProj?.Id; //Saving the project state before setting to null
			CurrentTS = null;
			CurrentProj = null;
			if (!loadLastView) return;
			//Find the last selected Teamspace
			CurrentTS = _tsList.FirstOrDefault(ts => ts.Name == tsNameBeforeRefresh) as TeamspaceInfo;

			if (CurrentTS != null && projectIdBeforeRefresh != null)
			{
				//Find the last selected project
				CurrentProj = _projList.FirstOrDefault(p => p is ProjectInfo pInfo && pInfo._proj._id == projectIdBeforeRefresh) as ProjectInfo;
			}
			var refreshAtSameLevel = tsNameBeforeRefresh == CurrentTS?.Name && projectIdBeforeRefresh == CurrentProj?.Id;
			if (!string.IsNullOrWhiteSpace(currSearch) && refreshAtSameLevel)
				SearchField = currSearch;
		}

		/// <summary>
		/// Assigning SearchField goes through its setter, which reapplies the filter and so fills
		/// the display list for the new level.
		/// </summary>
		private void OnStateUpdated()
		{
			OnPropertyChanged(nameof(TeamspaceSelected));
			OnPropertyChanged(nameof(ProjectSelected));
			OnPropertyChanged(nameof(Title));
			OnPropertyChanged(nameof(DisplayBackButton));
			SearchField = string.Empty;
			OnPropertyChanged(nameof(SearchField));
		}

		/// <summary>
		/// Steps back one level, from models to projects or from projects to teamspaces; at the top
		/// level it only re-notifies the view state.
		/// </summary>
		private void RemoveLastSelected()
		{
			if (ProjectSelected) CurrentProj = null;
			else if (TeamspaceSelected) CurrentTS = null;
			OnStateUpdated();
		}

		private void GoToModel(ModelInfo model)
		{
			if (model != null)
			{
				nameSpace.Model = model._model;
				stateManager.GoToTicketsList(nameSpace);
			}
		}

		/// <summary>
		/// Asks the server for the opposite of the current favourite flag. The local flag flips
		/// only on success, and the filter re-runs on the UI thread so a model unstarred in
		/// starred-only mode drops out.
		/// </summary>
		private void UpdateStarredModel(ModelInfo modelInfo)
		{
			if (modelInfo.IsFavourite)
			{
				stateManager.Controller.RemoveFromStarred(modelInfo._model, (resp, ex) =>
				{
					if (ex != null)
					{
						Utility.ShowError("Failed to remove model from favourites", "Server Error", ex);
						return;
					}
					modelInfo.IsFavourite = false;

					BeginInvoke(ApplySearchFilter);
				});
			}
			else
			{
				stateManager.Controller.MoveToStarred(modelInfo._model, (resp, ex) =>
				{
					if (ex != null)
					{
						Utility.ShowError("Failed to add model to favourites", "Server Error", ex);
						return;
					}
					modelInfo.IsFavourite = true;

					BeginInvoke(ApplySearchFilter);
				});
			}
		}

		/// <summary>
		/// Like the user and risk-category loaders, this blocks its worker thread until the
		/// callback runs and stores the sorted result in nameSpace, keeping the previous value on
		/// error; jobs are ordered by _id.
		/// </summary>
		private void LoadJobs()
		{
			using (var waitLock = new ManualResetEventSlim(false))
			{
				stateManager.Controller.GetJobs(CurrentTS.Name, (jobList, ex) =>
				{
					if (ex != null)
					{
						Utility.ShowError("Failed to fetch job list", "Server Error", ex);
					}
					else
					{
						nameSpace.Jobs = jobList.OrderBy(x => x._id).ToList();
					}

					waitLock.Set();
				});

				waitLock.Wait();
			}
		}

		private void LoadTeamspaceUsers()
		{
			using (var waitLock = new ManualResetEventSlim(false))
			{
				stateManager.Controller.GetTeamspaceUsers(CurrentTS.Name, (tsUsers, ex) =>
				{
					if (ex != null)
					{
						Utility.ShowError("Failed to fetch teamspace users list", "Server Error", ex);
					}
					else
					{
						nameSpace.TeamspaceUsers = tsUsers.OrderBy(x => x.user).ToList();
					}

					waitLock.Set();
				});

				waitLock.Wait();
			}
		}

		private void LoadRiskCategories()
		{
			using (var waitLock = new ManualResetEventSlim(false))
			{
				stateManager.Controller.GetRiskCategories(CurrentTS.Name, (riskCategories, ex) =>
				{
					if (ex != null)
					{
						Utility.ShowError("Failed to fetch risk categories", "Server Error", ex);
					}
					else
					{
						nameSpace.RiskCategories = riskCategories.OrderBy(x => x).ToList();
					}

					waitLock.Set();
				});

				waitLock.Wait();
			}
		}

		/// <summary>
		/// Setting a teamspace loads its projects, then runs the job, risk-category and user loads
		/// in parallel and blocks until all three finish before OnStateUpdated runs. Setting null
		/// only updates the view state.
		/// </summary>
		private TeamspaceInfo CurrentTS
		{
			get => currentTeamspace;
			set
			{
				currentTeamspace = value;

				if (value != null)
				{
					FetchProjectList(false);
					
					var loadJobs = System.Threading.Tasks.Task.Run(LoadJobs);
					var loadRiskCategories = System.Threading.Tasks.Task.Run(LoadRiskCategories);
					var loadTsUsers = System.Threading.Tasks.Task.Run(LoadTeamspaceUsers);

					System.Threading.Tasks.Task.WaitAll(loadJobs, loadRiskCategories, loadTsUsers);
				}

				OnStateUpdated();
			}
		}

		/// <summary>
		/// Setting a project blocks while its models are fetched; model stats keep arriving
		/// afterwards.
		/// </summary>
		private ProjectInfo CurrentProj
		{
			get => currentProject;
			set
			{
				currentProject = value;

				if (value != null)
				{
					FetchModelList(false);
				}
				OnStateUpdated();
			}
		}

		public bool DisplayBackButton => TeamspaceSelected;
		/// <summary>
		/// The text follows the deepest selection, for example "Select a Project (A):" once
		/// teamspace A is chosen.
		/// </summary>
		public string Title
		{
			get
			{
				if (CurrentTS == null)
					return string.Format("Select a Teamspace:");
				else if (CurrentProj == null)
					return string.Format("Select a Project ({0}):", currentTeamspace.Name);
				else
					return string.Format("Select a Model ({0}/{1})", currentTeamspace.Name, currentProject.Name);
			}
		}
		public ICommand Back
		{
			get
			{
				if (cmdRemoveLastSelected == null)
				{
					cmdRemoveLastSelected = new RelayCommand(
						p => RemoveLastSelected(),
						p => true
					);
				}
				return cmdRemoveLastSelected;
			}
		}

		public ICommand SearchFieldUpdated
		{
			get
			{
				if (cmdUpdateSearchFilter == null)
				{
					cmdUpdateSearchFilter = new RelayCommand(
						p => ApplySearchFilter()
					);
				}
				return cmdUpdateSearchFilter;
			}
		}
		public ICommand SelectModel
		{
			get
			{
				if (cmdSelectModel == null)
				{
					cmdSelectModel = new RelayCommand(
						p => GoToModel(p as ModelInfo)
					);
				}
				return cmdSelectModel;
			}
		}

		public ICommand SelectTeamspace
		{
			get
			{
				if (cmdTeamspaceSelected == null)
				{
					cmdTeamspaceSelected = new RelayCommand(
						p => CurrentTS = p as TeamspaceInfo
					);
				}
				return cmdTeamspaceSelected;
			}
		}

		public ICommand SelectProject
		{
			get
			{
				if (cmdProjectSelected == null)
				{
					cmdProjectSelected = new RelayCommand(
						p => CurrentProj = p as ProjectInfo
					);
				}
				return cmdProjectSelected;
			}
		}

		/// <summary>
		/// Disabled while CanRefresh is false, that is, while a fetch is running.
		/// </summary>
		public ICommand RefreshData
		{
			get
			{
				if (cmdRefreshData == null)
				{
					cmdRefreshData = new RelayCommand(
						p => FetchTeamspacesList(), p => CanRefresh
					);
				}

				return cmdRefreshData;
			}
		}

		/// <summary>
		/// Flips starred-only mode and reapplies the filter to the current level.
		/// </summary>
		public ICommand ToggleStarredModels =>
				cmdToggleStarredModels ?? (cmdToggleStarredModels = new RelayCommand(
							x =>
							{
								ShowStarredModelsOnly = !ShowStarredModelsOnly;
								OnPropertyChanged(nameof(ShowStarredModelsOnly));
								ApplySearchFilter();
							}
					));

		/// <summary>
		/// Expects a ModelInfo as the command parameter.
		/// </summary>
		public ICommand UpdateStarredModelCommand =>
				cmdUpdateStarredModel ?? (cmdUpdateStarredModel = new RelayCommand(
							x =>
							{
								var mInfo = (ModelInfo)x;
								UpdateStarredModel(mInfo);
							}
					));

		public ObservableCollection<IDisplayItems> TeamspaceList { get; set; }
		public ObservableCollection<IDisplayItems> ProjectList { get; set; }
		public ObservableCollection<IDisplayItems> ModelList { get; set; }

		public bool ShowStarredModelsOnly { get; set; } = false;
		/// <summary>
		/// Every assignment, including the reset in OnStateUpdated, repopulates the current display
		/// list.
		/// </summary>
		public string SearchField
		{
			get { return searchField; }
			set
			{
				searchField = value;
				OnPropertyChanged(nameof(SearchField));
				ApplySearchFilter();
			}
		}

		public bool TeamspaceSelected => CurrentTS != null;
		public bool ProjectSelected => CurrentProj != null;
		/// <summary>
		/// Notifies only on an actual change, so bindings to the refresh command are re-read when a
		/// fetch starts and when it ends.
		/// </summary>
		private bool CanRefresh
		{
			get { return canRefresh; }
			set
			{
				if (value != canRefresh)
				{
					canRefresh = value;
					OnPropertyChanged(nameof(RefreshData));
				}
			}
		}

		public bool CanLogOut => true;
		public Brush BackgroundColor =>
				Utility.GetResource<SolidColorBrush>("TertiaryLightest");
	}

	/// <summary>
	/// Wraps a project for display; it has no avatar and always passes the starred-only filter.
	/// </summary>
	public class ProjectInfo : ViewModelBase, IDisplayItems
	{
		internal repoInterface.Project _proj { get; private set; }
		public string Id => _proj._id;
		public string Name => _proj.name;
		public BitmapImage Avatar => null;
		public string BackgroundCol => null;
		internal ProjectInfo(repoInterface.Project project)
		{
			_proj = project;
		}

		public bool HasStarredItems() => true;
	}

	/// <summary>
	/// Wraps a container or federation model. Its details, timestamp and favourite flag are filled
	/// in after creation and raise change notifications so bound rows update in place.
	/// </summary>
	public class ModelInfo : ViewModelBase, IDisplayItems
	{
		internal repoInterface.Model _model { get; }
		public bool IsFederation { get; }
		public string ProjectId { get; }
		public string Id => _model._id;
		public string Name => _model.name;
		private string modelDetails;
		private long lastUpdated;
		private bool isFavourite;

		public BitmapImage Avatar => null;
		public string ModelDetails
		{
			get => modelDetails;
			set
			{
				modelDetails = value;
				OnPropertyChanged(nameof(ModelDetails));
			}
		}
		public long LastUpdated
		{
			get => lastUpdated;
			set
			{
				lastUpdated = value;
				OnPropertyChanged(nameof(LastUpdated));
				// LastUpdatedView is derived from LastUpdated, so it is notified as well.
				OnPropertyChanged(nameof(LastUpdatedView));
			}
		}

		public bool IsFavourite
		{
			get => isFavourite;
			set
			{
				isFavourite = value;
				OnPropertyChanged(nameof(IsFavourite));
			}
		}
		public string LastUpdatedView =>
				Utility.TimestampToString(LastUpdated, true);

		/// <summary>
		/// Federation rows get a tinted background to set them apart from containers.
		/// </summary>
		public string BackgroundCol => IsFederation ? "#FFE7E9F1" : "White";

		internal ModelInfo(repoInterface.Model model, string projectId, bool isFed = false)
		{
			_model = model;
			IsFederation = isFed;
			ProjectId = projectId;
		}

		/// <summary>
		/// Only favourite models pass the starred-only filter.
		/// </summary>
		public bool HasStarredItems() => IsFavourite;
	}

	/// <summary>
	/// Starts with the default avatar unless bytes are given, and the fetched image can replace it
	/// later; the setter notifies only when the image changes.
	/// </summary>
	public class TeamspaceInfo : ViewModelBase, IDisplayItems
	{
		public string Name => _ts.name;
		private BitmapImage avatar;
		internal repoInterface.Teamspace _ts { get; private set; }
		public string BackgroundCol => null;

		public BitmapImage Avatar
		{
			get => avatar;
			set
			{
				if (avatar != value)
				{
					avatar = value;
					OnPropertyChanged(nameof(Avatar));
				}
			}
		}

		internal TeamspaceInfo(repoInterface.Teamspace ts, byte[] avatar = null)
		{
			_ts = ts;
			this.Avatar = avatar != null ? Utility.BytesToBitImage(avatar) :
			  Utility.GetResource<BitmapImage>("DefaultAvatar");
		}

		public bool HasStarredItems() => true;
	}
}
