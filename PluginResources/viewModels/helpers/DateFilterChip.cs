/*
 * A filter chip for a date: it shows the property with its chosen value, and unchecking it clears
 * that value and refreshes both the value and the shown content.
 */
using PluginResources.helpers.ticketFilter;

namespace PluginResources.viewModels.helpers
{
    class DateFilterChip : FilterChip
    {
        /// <summary>
        /// Uses the raw enum name of FilterProperty, not the spaced ChipDisplayPropertyName.
        /// </summary>
        public override string ChipContent => $"{FilterProperty}: {FilterValue}";
        public override bool IsChecked { get => base.IsChecked; 
            set 
            {
                base.IsChecked = value;
                if (!value)
                {
                    FilterValue = null;
                    OnPropertyChanged("FilterValue");
                }
                OnPropertyChanged("ChipContent");
            }
        }
        public DateFilterChip(FilterProperty filterProperty, string displayValue) : base(filterProperty, null, displayValue) { }
    }
}
