/*
 * Tracks how many entities an export processed. Skipped unsupported entities are counted per type
 * and then per tag, and the summary turns those counts into text.
 */
using System;
using System.Collections.Generic;

namespace PluginResources.dataStructures
{
	public class ExportResults
	{
		public int TotalEntities { get; set; }
		public int ProcessedEntities { get; set; }
		/// <summary>
		/// Derived only from the two totals; it does not depend on the per-type counts in
		/// skippedEntities.
		/// </summary>
		public int SkippedEntities => TotalEntities - ProcessedEntities;
		public float CurrentProgress => (float)ProcessedEntities / TotalEntities;
		public bool UnsupportedEntitiesEncountered => skippedEntities.Count > 0;

		private Dictionary<Type, Dictionary<string, int>> skippedEntities = new Dictionary<Type, Dictionary<string, int>>();

		public string GetUnsupportedTypeSummary()
		{
			string message = "";
			message += $"{ProcessedEntities} out of {TotalEntities} element{(TotalEntities == 1 ? "" : "s")} {(TotalEntities == 1 ? "was" : "were")} exported, the following unsupported elements were skipped:\n";
			foreach (var unsupEntry in skippedEntities)
			{
				UpdateMessageStringFromEntry(ref message, unsupEntry);
			}
			return message;
		}

		public void AddUnsupportedType(Type entType, string tag = "")
		{
			// Three cases: a known type and tag are incremented, a known type with a new tag
			// starts at 1, and a new type gets a new inner map holding the tag at 1.
			if (skippedEntities.ContainsKey(entType) && skippedEntities[entType].ContainsKey(tag))
			{
				skippedEntities[entType][tag]++;
			} else if (skippedEntities.ContainsKey(entType))
			{
				skippedEntities[entType][tag] = 1;
			} else
			{
				skippedEntities[entType] = new Dictionary<string, int> { { tag, 1 } };
			}
		}

		private static void UpdateMessageStringFromEntry(ref string message, KeyValuePair<Type, Dictionary<string, int>> unsupEntry)
		{
			foreach (KeyValuePair<string, int> entityCount in unsupEntry.Value)
			{
				// An empty tag prints no brackets. For example, 3 entries under tag "x" give "  -
				// 3 <type> objects [x]", and a single entry drops the plural "s".
				message += $"  - {entityCount.Value} {Utility.GetCleanedTypeString(unsupEntry.Key)} object{(entityCount.Value != 1 ? "s" : "")} {(entityCount.Key == "" ? "" : $"[{entityCount.Key}]")}\n";
			}
		}
	}
}
