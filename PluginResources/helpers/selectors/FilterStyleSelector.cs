using PluginResources.viewModels.helpers;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace PluginResources.helpers.selectors
{
    /// <summary>
    /// Used to auto apply styles based an a condition.
    /// Currently used for auto applying a calender picker style.
    /// </summary>
    public class FilterStyleSelector : StyleSelector
    {
        public Style CheckableMenuItemStyle { get; set; }

        public Style DatePickerMenuItemStyle { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            // The hard cast throws for any item that is not a filter key and chip-list pair.
            KeyValuePair<string, List<FilterChip>> pair = (KeyValuePair<string, List<FilterChip>>) item;

            // Set a different style for date try filters
            if (pair.Key == "Date From" || pair.Key == "Date To")
                return DatePickerMenuItemStyle;

            return CheckableMenuItemStyle;
        }
    }
}
