/*
 * Pins down PluginResources helpers that load without WPF: epoch-millisecond dates, export
 * progress counting, which way a one-sided clash/ticket pair imports, and how risk levels and
 * treatment statuses parse, print and combine. Each fact builds its inputs inline and uses no
 * store, document or shared state.
 */
using System;
using System.Linq;
using PluginResources.dataStructures;
using PluginResources.helpers;
using PluginResources.viewModels.helpers;
using repoInterface.dataTypes.customTickets;
using Xunit;

namespace alsaTor.Tests
{
    /// <summary>
    /// Rules of the library's data code that loads without WPF: epoch dates, export counts, clash
    /// import direction and the risk levels.
    /// </summary>
    public class DataStructuresTests
    {
        [Fact]
        public void EpochMillisecondsRoundTripThroughLocalTimeAndOutOfRangeGivesNull()
        {
            // The helper must match DateTimeOffset's local time, and because the value is whole
            // milliseconds, converting back returns it exactly.
            DateTime? local = DateTimeHelper.GetDateTimeFromEpoch(1580397169000);

            Assert.Equal(DateTimeOffset.FromUnixTimeMilliseconds(1580397169000).LocalDateTime, local);
            Assert.Equal(1580397169000, DateTimeHelper.GetEpochFromDateTime(local.Value));
            // long.MaxValue milliseconds is outside what DateTimeOffset can hold, and the helper
            // must give null for it instead of throwing.
            Assert.Null(DateTimeHelper.GetDateTimeFromEpoch(long.MaxValue));
        }

        [Fact]
        public void ExportResultsCountEveryUnprocessedEntityAsSkipped()
        {
            // Skipped is total minus processed (4 - 3 = 1), and progress is processed over total
            // (3 / 4 = 0.75).
            var results = new ExportResults { TotalEntities = 4, ProcessedEntities = 3 };
            Assert.Equal(1, results.SkippedEntities);
            Assert.Equal(0.75f, results.CurrentProgress);
            Assert.False(results.UnsupportedEntitiesEncountered);

            results.AddUnsupportedType(typeof(string), "text");
            Assert.True(results.UnsupportedEntitiesEncountered);
            // With both counts at zero, progress is the float 0 / 0, so anything that shows it
            // must expect NaN.
            Assert.True(float.IsNaN(new ExportResults().CurrentProgress));
        }

        [Fact]
        public void ClashOrTicketAloneIsImportedToTheOtherSide()
        {
            // A pair with both sides compares the approval dates through Utility, which needs WPF.
            var fromHost = new ClashTicketTuple(null, new Clash { Name = "Duct/Beam" });
            // Each pair has one side null, so the side that is present decides the direction and
            // neither pair counts as an update.
            var fromServer = new ClashTicketTuple(new CustomTicket { title = "Duct/Beam" }, null);

            Assert.True(fromHost.IsImportTo3DRepo && !fromHost.IsImportToHost && !fromHost.IsUpdate);
            Assert.True(fromServer.IsImportToHost && !fromServer.IsImportTo3DRepo && !fromServer.IsUpdate);
        }

        [Fact]
        public void LevelsParseFromTheStoredIntsWithUndefinedAsUnset()
        {
            Assert.Equal(Levels.VERY_LOW, RiskHelper.ParseLevelsEnum(0));
            Assert.Equal(Levels.VERY_HIGH, RiskHelper.ParseLevelsEnum(4));
            // 5 is past VERY_HIGH, so it falls to UNSET, which the display strings below leave
            // out.
            Assert.Equal(Levels.UNSET, RiskHelper.ParseLevelsEnum(5));
            Assert.Equal(new[] { "Very Low", "Low", "Moderate", "High", "Very High" }, RiskHelper.GetRiskLevelStrings<Levels>().ToArray());
        }

        [Fact]
        public void LevelOfRiskFollowsTheSumOfLikelihoodAndConsequenceUnlessOneIsUnset()
        {
            // With the levels as the ints 0 to 4 parsed above, the sums 1, 2, 5, 6 and 7 give very
            // low, low, moderate, high and very high.
            Assert.Equal(Levels.VERY_LOW, RiskHelper.CalculateLevelOfRisk(Levels.VERY_LOW, Levels.LOW));
            Assert.Equal(Levels.LOW, RiskHelper.CalculateLevelOfRisk(Levels.LOW, Levels.LOW));
            Assert.Equal(Levels.MODERATE, RiskHelper.CalculateLevelOfRisk(Levels.VERY_HIGH, Levels.LOW));
            Assert.Equal(Levels.HIGH, RiskHelper.CalculateLevelOfRisk(Levels.HIGH, Levels.HIGH));
            Assert.Equal(Levels.VERY_HIGH, RiskHelper.CalculateLevelOfRisk(Levels.VERY_HIGH, Levels.HIGH));
            Assert.Equal(Levels.UNSET, RiskHelper.CalculateLevelOfRisk(Levels.UNSET, Levels.VERY_HIGH));
        }

        [Fact]
        public void TreatmentStatusRoundTripsThroughItsLowerCaseNameWithUnmitigatedAsEmpty()
        {
            foreach (RiskLevels status in Enum.GetValues(typeof(RiskLevels)))
            {
                // Every value must parse back to itself, including UNMITIGATED, whose text is
                // empty.
                Assert.Equal(status, RiskHelper.ParseRiskLevelsEnum(status.ToStringRiskLevel()));
            }
            Assert.Equal("agreed_partial", RiskLevels.AGREED_PARTIAL.ToStringRiskLevel());
            Assert.Equal("", RiskLevels.UNMITIGATED.ToStringRiskLevel());
            // Parsing ignores case, and text that names no status, or null, gives UNMITIGATED.
            Assert.Equal(RiskLevels.VOID, RiskHelper.ParseRiskLevelsEnum("VOID"));
            Assert.Equal(RiskLevels.UNMITIGATED, RiskHelper.ParseRiskLevelsEnum("pending"));
            Assert.Equal(RiskLevels.UNMITIGATED, RiskHelper.ParseRiskLevelsEnum(null));
        }
    }
}
