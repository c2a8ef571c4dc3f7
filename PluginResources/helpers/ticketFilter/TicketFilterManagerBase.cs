/*
 * Holds at most one filter per FilterProperty and passes a ticket only when every stored filter
 * accepts it. Different properties therefore combine with AND, while the values inside one filter
 * combine with OR. UpdateFilter routes a value to the existing filter for its property or asks the
 * subclass to create one seeded with it. ClearFilters drops them all. The nested filters match by
 * free text, exact string, date bound, or exact string with an unassigned case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PluginResources.dataStructures;

namespace PluginResources.helpers.ticketFilter
{
    internal abstract class TicketFilterManagerBase<V> where V : Ticket
    {
        protected readonly IDictionary<FilterProperty, PropertyFilterBase<V>> filters = new Dictionary<FilterProperty, PropertyFilterBase<V>>();
        
        protected abstract void AddNewFilter(FilterProperty property, string value);

        protected bool TicketSatisfiesFilters(V ticket)
        {
            // All on an empty dictionary is true, so with no filters every ticket passes.
            return filters.Values.All(x => x.ValidTicket(ticket));
        }

        public void UpdateFilter(FilterProperty property, string value, bool isAdd)
        {
            if (filters.TryGetValue(property, out PropertyFilterBase<V> existingFilter))
            {
                existingFilter.UpdateFilter(value, isAdd);
            }
            else
            {
                AddNewFilter(property, value);
            }  
        }

        public void ClearFilters()
        {
            filters.Clear();
        }

        protected abstract class PropertyFilterBase<T> where T : Ticket
        {
            protected readonly IList<string> filterValues = new List<string>();
            internal abstract bool ValidTicket(T ticket);
            /// <summary>
            /// Values are kept in a list, so adding the same value twice stores two copies, and one
            /// removal leaves one copy behind.
            /// </summary>
            internal virtual void UpdateFilter(string value, bool isAdd)
            {
                if (isAdd)
                {
                    filterValues.Add(value);
                }
                else
                {
                    filterValues.Remove(value);
                }
            }
        }

        protected class StringFilter<T> : PropertyFilterBase<T> where T : Ticket
        {
            internal override bool ValidTicket(T ticket)
            {
                // Case-insensitive substring search over title, description, assignee and owner.
                // The number is matched with plain Contains on its digits, so "12" matches ticket
                // 312. An empty value list passes every ticket.
                return filterValues.Count == 0 || filterValues.Any(val => {
                    return (ticket.Title != null && ticket.Title.IndexOf(val, StringComparison.InvariantCultureIgnoreCase) >= 0)
                        || (ticket.Desc != null && ticket.Desc.IndexOf(val, StringComparison.InvariantCultureIgnoreCase) >= 0)
                        || (ticket.Assigned != null && ticket.Assigned.IndexOf(val, StringComparison.InvariantCultureIgnoreCase) >= 0)
                        || (ticket.Owner != null && ticket.Owner.IndexOf(val, StringComparison.InvariantCultureIgnoreCase) >= 0)
                        || (ticket.HasNum && ticket.Num.ToString().Contains(val));
                });
            }

            internal StringFilter(string value)
            {
                filterValues.Add(value);
            }
        }

        protected class PropertyFilter<T> : PropertyFilterBase<T> where T : Ticket
        {
            protected readonly Func<T, string> propertySelector;

            internal override bool ValidTicket(T ticket)
            {
                // Exact, case-sensitive match of the selected property against the value list;
                // once every value has been removed, the filter passes all tickets.
                return filterValues.Count == 0 || filterValues.Contains(propertySelector(ticket));
            }

            internal PropertyFilter(Func<T, string> selector, string value) : this(selector)
            {
                filterValues.Add(value);
            }

            protected PropertyFilter(Func<T, string> selector)
            {
                propertySelector = selector;
            }
        }

        protected class DateFilter<T> : PropertyFilterBase<T> where T : Ticket
        {
            private readonly Func<T, long, bool> dateEvaluator;
            private long filterValue;

            internal override bool ValidTicket(T ticket)
            {
                // Zero stands for no bound, so a cleared date filter passes every ticket.
                bool satisfiesFilter = filterValue == 0;
                if (!satisfiesFilter)
                {
                    satisfiesFilter = dateEvaluator(ticket, filterValue);
                }
                return satisfiesFilter;
            }

            internal override void UpdateFilter(string value, bool isAdd)
            {
                // Keeps a single bound instead of a list: isAdd is not consulted, and a null or
                // empty value resets the bound to zero.
                filterValue = string.IsNullOrEmpty(value) ? 0 : DateTimeOffset.Parse(value).ToUnixTimeMilliseconds();
            }

            internal DateFilter(Func<T, long, bool> evaluator, string value)
            {
                dateEvaluator = evaluator;
                // Parsed with no empty check, so the value must be a string DateTimeOffset.Parse
                // accepts.
                filterValue = DateTimeOffset.Parse(value).ToUnixTimeMilliseconds();
            }
        }

        protected class UnassignablePropertyFilter<T> : PropertyFilter<T> where T : Ticket
        {
            internal override bool ValidTicket(T ticket)
            {
                bool satisfiesFilter = false;
                if (filterValues.Count == 0)
                {
                    satisfiesFilter = true;
                }
                else
                {
                    string ticketValue = propertySelector(ticket);
                    // A null or empty property value matches only when the literal "Unassigned" is
                    // among the filter values.
                    if (string.IsNullOrEmpty(ticketValue))
                    {
                        satisfiesFilter = filterValues.Contains("Unassigned");
                    }
                    else
                    {
                        satisfiesFilter = filterValues.Contains(ticketValue);
                    }
                }
                return satisfiesFilter;
            }

            internal UnassignablePropertyFilter(Func<T, string> selector, string value) : base(selector, value) { }
        }
    }
}
