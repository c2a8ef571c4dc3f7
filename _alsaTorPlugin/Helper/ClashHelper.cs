/*
 * Moves clash data between a named Navisworks clash test and the repository's Clash objects. Both
 * clash methods use the first test whose display name matches, and do nothing when none does.
 * GetClashesFromReport reads the test's results into Clash objects, converting from the document's
 * units to the requested ones. UpdateClashes goes the other way: it indexes the test's live
 * results by Guid and its groups by name, writes back only the fields that differ, and moves
 * results between groups, creating or removing groups as needed. GetModelItemId picks an
 * identifier for a model item from its properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Clash;

using _alsaTorPlugin.Utils;

using PluginResources.dataStructures;
using PluginResources.helpers;
using static PluginResources.resources.Constants.CustomTickets;

using repoInterface;
using Units = repoInterface.Units;

namespace _alsaTorPlugin.Helper
{
    internal static class ClashHelper
    {
        internal static List<Clash> GetClashesFromReport(Document document, string reportName, Units units)
        {
            var clashes = new List<Clash>();

            // With no test of this name, the empty list is returned.
            var report = document.GetClash().TestsData.Tests.FirstOrDefault(
                    t => t.DisplayName == reportName) as ClashTest;

            if (report != null)
            {
                foreach (var child in report.Children)
                {
                    // Only the test's direct children and the results directly inside each group
                    // are read; a top-level result gets a null group name.
                    if (child is ClashResult result)
                    {
                        // ToRepoClash converts lengths from the document's units to the units
                        // argument.
                        clashes.Add(result.ToRepoClash(null, document.Units, units));
                    }
                    else if (child is ClashResultGroup group)
                    {
                        clashes.AddRange(group.Children.OfType<ClashResult>().Select(c => c.ToRepoClash(group.DisplayName,
                            document.Units, units)));
                    }
                }
            }
            return clashes;
        }

        internal static void UpdateClashes(Document document, string reportName, List<Clash> updatedClashes)
        {
            var tests = document.GetClash().TestsData;
            var report = tests.Tests.FirstOrDefault(
                    t => t.DisplayName == reportName) as ClashTest;

            if (report != null)
            {
                // Both lookups are built from the tree as it is before any edit. A later group
                // with the same name replaces an earlier one in groupDictionary, while Add throws
                // if two results share a Guid.
                var resultsDictionary = new Dictionary<Guid, ClashResult>();
                var groupDictionary = new Dictionary<string, ClashResultGroup>();

                foreach (var child in report.Children)
                {
                    if (child is ClashResultGroup childGroup)
                    {
                        groupDictionary[childGroup.DisplayName] = childGroup;
                        foreach (var result in childGroup.Children.OfType<ClashResult>())
                        {
                            resultsDictionary.Add(result.Guid, result);
                        }
                    }
                    else if (child is ClashResult result)
                    {
                        resultsDictionary.Add(result.Guid, result);
                    }
                }

                // Clashes whose Guid is not in the test are skipped, and each field below is
                // written only when it differs, so an unchanged clash causes no edit.
                foreach (var updatedRes in updatedClashes)
                {
                    if (resultsDictionary.TryGetValue(updatedRes.Guid, out var originalRes))
                    {
                        if (updatedRes.Name != originalRes.DisplayName)
                        {
                            tests.TestsEditDisplayName(originalRes, updatedRes.Name);
                        }

                        // Status is compared as the enum member's name; Enum.Parse is
                        // case-sensitive and throws unless the string names a ClashResultStatus
                        // member.
                        if (updatedRes.Status != originalRes.Status.ToString())
                        {
                            var newStatus =
                                (ClashResultStatus)Enum.Parse(typeof(ClashResultStatus), updatedRes.Status);
                            tests.TestsEditResultStatus(originalRes, newStatus);
                        }

                        // A null assignee compares as empty, so null against "" counts as no
                        // change; a real change is written as given, null included.
                        if ((updatedRes.AssignedTo ?? string.Empty) != originalRes.AssignedTo)
                        {
                            tests.TestsEditResultAssignedTo(originalRes, updatedRes.AssignedTo);
                        }

                        // A missing or unparsable date becomes the epoch-0 time from
                        // DateTimeHelper, and that value is compared and written; an unset original
                        // time counts as epoch 0. Parsing uses the current culture.
                        if (!DateTime.TryParse(updatedRes.ApprovalDate, out var newAppTime))
                        {
                            newAppTime = DateTimeHelper.GetDateTimeFromEpoch(0).Value;
                        }

                        if (newAppTime != (originalRes.ApprovedTime ?? DateTimeHelper.GetDateTimeFromEpoch(0).Value))
                        {
                            tests.TestsEditResultApprovedTime(originalRes, newAppTime);
                        }

                        // Same null-as-empty comparison as for AssignedTo.
                        if ((updatedRes.ApprovedBy ?? string.Empty) != originalRes.ApprovedBy)
                        {
                            tests.TestsEditResultApprovedBy(originalRes, updatedRes.ApprovedBy);
                        }

                        // A null Group means the result belongs at the test's top level. The
                        // parent's group name is also null when the parent is the test itself, so
                        // an ungrouped result with a null Group stays where it is.
                        if (updatedRes.Group != (originalRes.Parent as ClashResultGroup)?.DisplayName)
                        {
                            var newParent = report as GroupItem;
                            if (updatedRes.Group != null)
                            {
                                // A name not yet in the test gets a new group at index 0. The live
                                // group is read back from Children[0] and cached, so later clashes
                                // naming it reuse it instead of creating another.
                                if (!groupDictionary.TryGetValue(updatedRes.Group, out var newGroup))
                                {
                                    tests.TestsInsertCopy(report, 0,
                                        new ClashResultGroup
                                        {
                                            DisplayName = updatedRes.Group
                                        });
                                    newGroup = report.Children[0] as ClashResultGroup;
                                    if (newGroup != null)
                                    {
                                        groupDictionary[updatedRes.Group] = newGroup;
                                    }
                                }
                                newParent = newGroup;

                            }

                            // The result leaves its current position and goes first in its new
                            // parent, so several results moved into one group end up in reverse
                            // order of processing.
                            tests.TestsMove(originalRes.Parent, originalRes.Parent.Children.IndexOf(originalRes), newParent, 0);
                        }
                    }
                }

                // After all moves, every known group with no children is removed, whether it was
                // empty before or was emptied by the moves.
                foreach (var group in groupDictionary.Values)
                {
                    if (group.Children.Count == 0)
                    {
                        tests.TestsRemove(report, group);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first property found in the listed order. When the item is null or has none
        /// of them, it returns "N/A" with Unknown.
        /// </summary>
        public static Tuple<string, ElementIdType> GetModelItemId(ModelItem modelItem)
        {
            // Looks a property up by category and property display names. Only string and Int32
            // values are returned, so any other value type counts as absent and the next candidate
            // is tried.
            string GetParam(string categoryName, string paramName)
            {
                var prop = modelItem.PropertyCategories.FindPropertyByDisplayName(categoryName, paramName);
                if (prop != null)
                {
                    if (prop.Value.IsDisplayString)
                    {
                        return prop.Value.ToDisplayString();
                    }
                    else if (prop.Value.IsInt32)
                    {
                        return prop.Value.ToInt32().ToString();
                    }
                }
                return null;
            }

            // IFC guid > entity handle > Revit element Id > element ID value > Navisworks internal Id
            if (modelItem != null)
            {
                var elementId = GetParam("Element", "IfcGUID");
                if (elementId != null)
                {
                    return new Tuple<string, ElementIdType>(elementId, ElementIdType.IFC);
                }

                elementId = GetParam("Entity Handle", "Value");
                
                if (elementId != null)
                {
                    return new Tuple<string, ElementIdType>(elementId, ElementIdType.DWG);
                }

                elementId = GetParam("Element", "Id");
                if (elementId != null)
                {
                    return new Tuple<string, ElementIdType>(elementId, ElementIdType.Revit);
                }

                elementId = GetParam("Element ID", "Value");
                if (elementId != null)
                {
                    return new Tuple<string, ElementIdType>(elementId, ElementIdType.DGN);
                }
            }

            // Also reached for a null modelItem, since GetParam is then never called.
            return new Tuple<string, ElementIdType>("N/A", ElementIdType.Unknown);
        }

    }
}
