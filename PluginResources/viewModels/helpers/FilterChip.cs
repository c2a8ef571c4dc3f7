/*
 * A filter chip view model that pairs a filter property with a value to match and a label to show,
 * and tracks whether the chip is checked. It can split its content around a search text so a view
 * can highlight the match. Subclasses change ChipContent and IsChecked. The highlight parts are
 * recomputed only when HighlightContent is called.
 */
using PluginResources.helpers;
using PluginResources.helpers.ticketFilter;
using System;
using System.Text;

namespace PluginResources.viewModels.helpers
{
    class FilterChip : ViewModelBase
    {
        private bool isChecked = false;
        public string HighlightPrefix { get; private set; }
        public string Highlight { get; private set; }
        public string HighlightPostfix { get; private set; }
        /// <summary>
        /// An empty or null search puts the whole content in the prefix; each call raises change
        /// notices for all three parts.
        /// </summary>
        internal void HighlightContent(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                HighlightPrefix = ChipContent;
                Highlight = string.Empty;
                HighlightPostfix = string.Empty;
            } else
            {
                var content = ChipContent;
                // The match ignores case. For example, "Created By: Ann" searched with "by" gives
                // matchIndex 8, prefix "Created ", highlight "By" and postfix ": Ann".
                // Without a match the whole content goes in the postfix, with nothing highlighted.
                var matchIndex = content.IndexOf(text, StringComparison.InvariantCultureIgnoreCase);
                var matchEndIndex = matchIndex == -1 ? 0 : matchIndex + text.Length;

                HighlightPrefix = matchIndex == -1? string.Empty : content.Substring(0, matchIndex);
                Highlight = matchIndex == -1 ? string.Empty : content.Substring(matchIndex, text.Length);
                HighlightPostfix = matchEndIndex > content.Length ? string.Empty : content.Substring(matchEndIndex);
            }
            base.OnPropertyChanged(nameof(HighlightPrefix));
            base.OnPropertyChanged(nameof(Highlight));
            base.OnPropertyChanged(nameof(HighlightPostfix));
        }
        public string ChipDisplayPropertyName { get; }
        public FilterProperty FilterProperty { get; set; }
        public string FilterValue { get; set; }
        public string FilterDisplayValue { get; set; }
        public virtual string ChipContent { get => ChipDisplayPropertyName + ": " + FilterDisplayValue; }
        public virtual bool IsChecked { get => isChecked; 
            set 
            {
                isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }
        /// <summary>
        /// The filter value doubles as the label.
        /// </summary>
        public FilterChip(FilterProperty filterProperty, string filterValue) : this(filterProperty, filterValue, filterValue){}
        public FilterChip(FilterProperty filterProperty, string filterValue, string displayValue)
        {
            this.FilterProperty = filterProperty;
            this.FilterValue = filterValue;
            this.FilterDisplayValue = displayValue;
            // Computed once here, so later changes to FilterProperty do not update the shown name.
            this.ChipDisplayPropertyName = ToFormattedText(filterProperty);
        }

        /// <summary>
        /// Inserts a space before each capital letter after the first character, so a member named
        /// AssignedRole becomes "Assigned Role". Consecutive capitals are split too, so "ID"
        /// becomes "I D".
        /// </summary>
        private string ToFormattedText(FilterProperty filterProperty)
        {
            string enumName = filterProperty.ToString();
            StringBuilder sb = new StringBuilder();
            sb.Append(enumName[0]);
            for (int i = 1; i < enumName.Length; i++)
            {
                if (Char.IsUpper(enumName[i]))
                    sb.Append(" ");
                sb.Append(enumName[i]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Keeps the base layout even in subclasses that override ChipContent.
        /// </summary>
        public override string ToString()
        {
            return ChipDisplayPropertyName + ": " + FilterDisplayValue;
        }
    }
}
