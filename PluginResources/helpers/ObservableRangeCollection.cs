using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace PluginResources.helpers
{
    /// <summary>
    /// ObservableCollection that supports the option to use
    /// an IEnumerable of items in the AddRange method.
    /// </summary>
    /// <typeparam name="T">Type of object to hold</typeparam>
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Raises a Reset after the single adds, so each added item also raises its own change
        /// event.
        /// </summary>
        public void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                Add(item);
            }

            // Reset tells bound views to reload the whole list.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
