/*
 * Sorts a ticket list in place, newest Created first.
 */
using System.Collections.Generic;
using PluginResources.dataStructures;

namespace PluginResources.helpers.issueSorter
{
    internal class ByDateSorter<T> where T : Ticket
    {
        private readonly IComparer<Ticket> sorter = new DateDescending();

        public void Sort(List<Ticket> items)
        {
            items.Sort(sorter);
        }

        private class DateDescending : IComparer<Ticket>
        {
            public int Compare(Ticket x, Ticket y)
            {
                // Comparing y to x reverses the order; List.Sort is unstable, so tickets with
                // equal Created may swap.
                return y.Created.CompareTo(x.Created);
            }
        }
    }
}
