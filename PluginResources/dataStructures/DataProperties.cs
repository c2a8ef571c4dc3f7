/*
 * Pairs a stored value with a display label. The static lists give fixed priority and status
 * choices, and each call builds a new collection with new items, so callers never share entries.
 */
using System.Collections.ObjectModel;

namespace PluginResources.dataStructures
{
	public class DataProperties
	{
		private string label;
		public string Value { get; set; }
		public string Label
		{
			// When no label is set, the value itself is shown, so setting Label to null falls back
			// to Value.
			get => label ?? Value;
			set
			{
				if (value != label)
				{
					label = value;
				}
			}
		}

		public static ObservableCollection<DataProperties> PriorityList()
		{
			return new ObservableCollection<DataProperties>()
			{
				new DataProperties{ Value = "none", Label = "None"},
				new DataProperties{ Value = "low", Label = "Low"},
				new DataProperties{ Value = "medium", Label = "Medium"},
				new DataProperties{ Value = "high", Label = "High"}
			};
		}

		public static ObservableCollection<DataProperties> StatusList()
		{
			return new ObservableCollection<DataProperties>()
			{
				new DataProperties{ Value = "open", Label = "Open"},
				new DataProperties{ Value = "in progress", Label = "In progress"},
				new DataProperties{ Value = "for approval", Label = "For approval"},
				new DataProperties{ Value = "closed", Label = "Closed"},
				new DataProperties{ Value = "void", Label = "Void"},
			};
		}
	}
}
