/*
 * Picks a data template per list item: AddResourceEntry instances get AddResourceTemplate, and
 * every other item, including null, gets DisplayResourceTemplate.
 */
using PluginResources.dataStructures;
using System.Windows;
using System.Windows.Controls;

namespace PluginResources.helpers.selectors
{
    internal class ResourceTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DisplayResourceTemplate { get; set; }

        public DataTemplate AddResourceTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Subclasses of AddResourceEntry match too, because the check uses is.
            if (item is AddResourceEntry)
                return AddResourceTemplate;

            return DisplayResourceTemplate;
        }
    }
}
