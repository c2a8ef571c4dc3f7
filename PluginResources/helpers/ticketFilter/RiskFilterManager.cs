/*
 * Risk filter set on the same base as issues: incoming tickets are cast to Risk, so any other
 * ticket type throws. Each supported property maps to a selector returning a string. Numeric risk
 * levels pass through RiskHelper.GetRiskLevelString, so filter values are compared with those
 * strings, not raw numbers. The risk owner uses the filter that lets "Unassigned" match an empty
 * owner.
 */
using PluginResources.dataStructures;
using PluginResources.viewModels.helpers;
using repo = repoInterface;

namespace PluginResources.helpers.ticketFilter
{
    internal class RiskFilterManager : TicketFilterManagerBase<Risk>, ITicketFilterManager
    {
        public bool TicketSatisfiesFilters(Ticket ticket)
        {
            Risk risk = (Risk)ticket;
            return base.TicketSatisfiesFilters(risk);
        }

        protected override void AddNewFilter(FilterProperty property, string value)
        {
            PropertyFilterBase<Risk> filter = null;
            switch (property)
            {
                case FilterProperty.None:
                    filter = new StringFilter<Risk>(value);
                    break;
                case FilterProperty.RiskOwner:
                    filter = new UnassignablePropertyFilter<Risk>((x => x.Assigned), value);
                    break;
                case FilterProperty.CreatedBy:
                    filter = new PropertyFilter<Risk>((x => x.OwnerRole), value);
                    break;
                case FilterProperty.Category:
                    // Category sits in the ticket details, which are cast to RiskDetails each time
                    // the filter is evaluated; details of another type throw at that point.
                    filter = new PropertyFilter<Risk>((x => ((repo.RiskDetails)x.TicketDetails).category), value);
                    break;
                case FilterProperty.MitigationStatus:
                    // The conversion runs per ticket during evaluation, so each stored value must
                    // be in the form GetRiskLevelString produces.
                    filter = new PropertyFilter<Risk>((x => RiskHelper.GetRiskLevelString(x.MitigationStatus)), value);
                    break;
                case FilterProperty.RiskLikelihood:
                    filter = new PropertyFilter<Risk>((x => RiskHelper.GetRiskLevelString(x.Likelihood)), value);
                    break;
                case FilterProperty.RiskConsequence:
                    filter = new PropertyFilter<Risk>((x => RiskHelper.GetRiskLevelString(x.Consequence)), value);
                    break;
                case FilterProperty.LevelOfRisk:
                    filter = new PropertyFilter<Risk>((x => RiskHelper.GetRiskLevelString(x.LevelOfRisk)), value);
                    break;
                case FilterProperty.ResidualLikelihood:
                    filter = new PropertyFilter<Risk>((x => RiskHelper.GetRiskLevelString(x.ResidualLikelihood)), value);
                    break;
                case FilterProperty.ResidualConsequence:
                    filter = new PropertyFilter<Risk>((x => RiskHelper.GetRiskLevelString(x.ResidualConsequence)), value);
                    break;
                case FilterProperty.ResidualLevelOfRisk:
                    filter = new PropertyFilter<Risk>((x => RiskHelper.GetRiskLevelString(x.ResidualLevelOfRisk)), value);
                    break;
                case FilterProperty.OverallLevelOfRisk:
                    filter = new PropertyFilter<Risk>((x => RiskHelper.GetRiskLevelString(x.OverallLevelOfRisk)), value);
                    break;
            }
            // Properties outside the switch, such as Status or Priority, produce no filter, so
            // UpdateFilter calls for them have no effect.
            if (filter != null)
            {
                filters.Add(property, filter);
            }
        }
    }
}
