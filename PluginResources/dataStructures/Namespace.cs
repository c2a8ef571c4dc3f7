using System.Collections.Generic;
using repoInterface;

namespace PluginResources.dataStructures
{
	/// <summary>
	/// The chosen model and its teamspace's data; the model page keeps one and hands it to every
	/// page, and the list pages fill what their plug-in needs.
	/// </summary>
	public class Namespace
	{
		public Model Model { get; set; }
		public List<JobInfo> Jobs { get; set; }
		public IEnumerable<string> IssueTypes { get; set; }
		public MitigationsCriteria MitigationCriteria { get; set; }
		/// <summary>
		/// The current user's job in the teamspace.
		/// </summary>
		public string userJob { get; set; }
		public List<TeamspaceUser> TeamspaceUsers { get; set; }
		public List<string> RiskCategories { get; set; }
	}
}
