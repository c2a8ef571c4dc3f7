using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using repoInterface;
using PluginResources.viewModels.helpers;

namespace PluginResources.dataStructures
{
	/// <summary>
	/// A risk in the list. The levels are read from the details on every access, so edits made by
	/// the tabs show after a refresh; the overall level is the residual one once that is set.
	/// </summary>
	public class Risk : Ticket
	{
		private RiskDetails riskInfo => TicketDetails as RiskDetails;

		public RiskLevels MitigationStatus => RiskHelper.ParseRiskLevelsEnum(riskInfo.mitigation_status);

		public Levels Likelihood => RiskHelper.ParseLevelsEnum(riskInfo.likelihood);

		public Levels Consequence => RiskHelper.ParseLevelsEnum(riskInfo.consequence);

		public Levels LevelOfRisk => RiskHelper.CalculateLevelOfRisk(Likelihood, Consequence);

		public Levels ResidualLikelihood => RiskHelper.ParseLevelsEnum(riskInfo.residual_likelihood);

		public Levels ResidualConsequence => RiskHelper.ParseLevelsEnum(riskInfo.residual_consequence);

		public Levels ResidualLevelOfRisk => RiskHelper.CalculateLevelOfRisk(ResidualLikelihood, ResidualConsequence);

		public Levels OverallLevelOfRisk => ResidualLevelOfRisk != Levels.UNSET ? ResidualLevelOfRisk : LevelOfRisk;

		/// <summary>
		/// The treatment status shape in the colour of the overall level.
		/// </summary>
		public override object Icon => new Label
		{
			Content = RiskHelper.GetIconViewbox(riskInfo.mitigation_status, (Brush)new BrushConverter().ConvertFromString(IconColor), 16, 16),
			HorizontalContentAlignment = HorizontalAlignment.Left,
			VerticalContentAlignment = VerticalAlignment.Center
		};

		public override string IconColor => RiskHelper.GetRiskLevelColor(OverallLevelOfRisk);

		public override string IconFont => "/PluginResources;component/resources/fonts/#Font Awesome 5 Free Regular";

		/// <summary>
		/// Risks carry no number.
		/// </summary>
		public override bool HasNum => false;

		public override int Num => 0;

		/// <summary>
		/// The treatment status shape in the colour of the residual level.
		/// </summary>
		public object TreatmentIcon => new Label
		{
			Content = RiskHelper.GetIconViewbox(riskInfo.mitigation_status, (Brush)new BrushConverter().ConvertFromString(TreatmentIconColor), 50, 50),
			HorizontalAlignment = HorizontalAlignment.Center,
			VerticalAlignment = VerticalAlignment.Center
		};

		public string TreatmentIconColor => RiskHelper.GetRiskLevelColor(ResidualLevelOfRisk);

		public Risk(ITicketDetails info, List<JobInfo> jobs, string loggedInUser) : base(info, jobs, loggedInUser)
		{
		}

		public override string ToString()
		{
			return "Risk";
		}
	}
}
