/*
 * A free-text filter chip whose content is the typed text itself; it has no filter property and
 * starts checked.
 */
using PluginResources.helpers.ticketFilter;

namespace PluginResources.viewModels.helpers
{
    class TextFilterChip : FilterChip
    {
        public override string ChipContent => FilterValue;
        public TextFilterChip(string filterValue) : base(FilterProperty.None, filterValue) 
        {
            IsChecked = true;
        }


    }
}
