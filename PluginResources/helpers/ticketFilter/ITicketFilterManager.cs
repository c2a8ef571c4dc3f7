using PluginResources.dataStructures;

namespace PluginResources.helpers.ticketFilter
{
    /// <summary>
    /// The filters of a ticket list, one per property.
    /// </summary>
    internal interface ITicketFilterManager
    {
        bool TicketSatisfiesFilters(Ticket ticket);
        void UpdateFilter(FilterProperty property, string value, bool isAdd);
        void ClearFilters();
    }
}
