/*
 * ListView that scrolls each newly added item into view; when one change adds several items only
 * the first is scrolled to, and other changes never scroll.
 */
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace PluginResources.helpers.userControls
{
    internal class AutoScrollableListView : ListView
    {
        public AutoScrollableListView()
        {
            ((INotifyCollectionChanged)Items).CollectionChanged += OnCollectionChanged;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                ScrollIntoView(e.NewItems[0]);
            }
        }
    }
}
