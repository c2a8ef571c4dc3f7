/*
 * Keeps an observable list of exportable 2D views in step with a supplied provider function.
 * Setting ShowItems to true reloads the list without clearing it, so existing rows and their
 * Selected state survive. A full reload clears everything first. After a reload, rows are sorted
 * by Type and then Name, and the selected rows are read through Value.
 */
using PluginResources.dataStructures;
using PluginResources.helpers;
using repoInterface;
using repoInterface.RepoController;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace PluginResources.viewModels
{
    public class Exportable2DViewsListViewModel : ViewModelBase
    {
        private bool isEnabled = true;
        private bool isHidden;
        private bool showItems;

        /// <summary>
        /// Provider of the current views; while null, ReloadItems does nothing.
        /// </summary>
        public Func<List<Exportable2DView>> GetExportableElements;

        public ObservableCollection<Exportable2DViewViewModel> Items { get; } = new ObservableCollection<Exportable2DViewViewModel>();

        public Exportable2DViewsListViewModel(Func<List<Exportable2DView>> getExportableElements)
        {
            GetExportableElements = getExportableElements;
        }

        public string Prompt { get; set; }

        public bool IsEnabled
        {
            get => isEnabled;
            set
            {
                isEnabled = value;
                OnPropertyChanged(nameof(IsEnabled));
            }
        }

        public bool IsHidden
        {
            get => isHidden;
            set
            {
                isHidden = value;
                OnPropertyChanged(nameof(IsHidden));
            }
        }

        /// <summary>
        /// Evaluated lazily, so each enumeration reflects the current Selected flags.
        /// </summary>
        internal IEnumerable<Exportable2DViewViewModel> Value => Items.Where(i => i.Selected);

        public bool HasItems => Items.Any();

        /// <summary>
        /// Reorders Items in place with Move calls instead of replacing the collection, so bound
        /// views see moves rather than a reset. Step i moves sortedItems[i] to index i, so
        /// positions 0..i-1 are already final. For example, with [C,A,B], step 0 moves A to the
        /// front, giving [A,C,B], and step 1 moves B, giving [A,B,C].
        /// </summary>
        public void Sort(Comparison<Exportable2DViewViewModel> comparison)
        {
            var sortedItems = new List<Exportable2DViewViewModel>(Items);
            sortedItems.Sort(comparison);

            for (var i = 0; i < sortedItems.Count; i++)
            {
                Items.Move(Items.IndexOf(sortedItems[i]), i);
            }
        }

        public bool ShowItems
        {
            get => showItems;
            set
            {
                if (value != showItems)
                {
                    showItems = value;
                    OnPropertyChanged(nameof(ShowItems));

                    // Opening the list merges in new elements without clearing, which keeps
                    // existing rows and their selections.
                    if (showItems)
                        ReloadItems(false);
                }
            }
        }

        /// <summary>
        /// With clearList true, every row is rebuilt and all selections are lost. With false, only
        /// rows whose Id no longer appears in the provider's result are dropped.
        /// </summary>
        public void ReloadItems(bool clearList = true)
        {
            if (GetExportableElements == null)
                return;

            var elements = GetExportableElements();

            if (clearList)
                Items.Clear();
            else
            {
                // Removals are collected first because Items can't be modified while it is being
                // enumerated.
                var removeAtEnd = new List<Exportable2DViewViewModel>();

                foreach (var element in Items)
                {
                    if (elements.All(v => v.Id != element.Id))
                    {
                        removeAtEnd.Add(element);
                    }
                }

                foreach (var element in removeAtEnd)
                {
                    Items.Remove(element);
                }
            }

            foreach (var element in elements)
            {
                // Rows are matched by Id, so an element whose Id is already present is skipped.
                // Among duplicate Ids in the provider's result, only the first is added.
                if (Items.All(i => i.Id != element.Id))
                    Items.Add(new Exportable2DViewViewModel(element));
            }

            Sort((a, b) =>
            {
                var comp = a.Type.CompareTo(b.Type);

                if (comp == 0)
                    return a.Name.CompareTo(b.Name);

                return comp;
            });

            // force so that CollectionChanged works…
            OnPropertyChanged(nameof(HasItems));
        }
    }
}
