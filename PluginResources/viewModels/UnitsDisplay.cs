/*
 * Pairs a Units value with a display label.
 */
using repoInterface;

namespace PluginResources.viewModels {
    public class UnitsDisplay {
        public Units Value { get; set; }
        public string Label { get; set; }
    }
}
