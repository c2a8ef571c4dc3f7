/*
 * Single-choice property. It only builds the list of allowed values and adds no value handling of
 * its own beyond what it inherits.
 */
using repoInterface.dataTypes.customTickets;

namespace PluginResources.viewModels.customTickets.properties
{
    // --------------------------------------------------------------------------------------------------------------------

    public class OneOfPropertyViewModel : SelectionPropertyViewModel
    {
        // ----------------------------------------------------------------------------------------------------------------

        internal OneOfPropertyViewModel(TemplateProperty property, string moduleName, CustomTicket ticket, dataStructures.StateManager stateManager, dataStructures.Namespace nameSpace) : base(property, moduleName, ticket, stateManager, nameSpace)
        {
            // The choices are read from the template once, at construction.
            Items = GetListPropertyItems(property.values);
        }

        // ----------------------------------------------------------------------------------------------------------------

        public System.Collections.Generic.List<string> Items { get; }

        // ----------------------------------------------------------------------------------------------------------------
    }

    // --------------------------------------------------------------------------------------------------------------------
}
