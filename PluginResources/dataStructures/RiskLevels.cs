using System.ComponentModel;

namespace PluginResources.dataStructures
{
	/// <summary>
	/// Likelihood, consequence and level of a risk, stored as these ints in the risk details; -1 is
	/// unset and has no Description, so it gets no filter chip.
	/// </summary>
	public enum Levels
	{
		UNSET = -1,
		[Description("Very Low")] VERY_LOW = 0,
		[Description("Low")] LOW = 1,
		[Description("Moderate")] MODERATE = 2,
		[Description("High")] HIGH = 3,
		[Description("Very High")] VERY_HIGH = 4
	}

	/// <summary>
	/// Treatment (mitigation) status of a risk; the details store the lower-case member name, with
	/// UNMITIGATED as the empty string.
	/// </summary>
	public enum RiskLevels
	{
		[Description("Unmitigated")] UNMITIGATED,
		[Description("Proposed")] PROPOSED,
		[Description("Agreed (Partial)")] AGREED_PARTIAL,
		[Description("Agreed (Fully)")] AGREED_FULLY,
		[Description("Rejected")] REJECTED,
		[Description("Void")] VOID
	}
}
