using System;
using System.Collections.Generic;
using repoInterface;

namespace PluginResources.helpers
{
    /// <summary>
    /// Orders projects by name, ignoring case.
    /// </summary>
    internal class ProjectCompare : IComparer<Project>
    {
        public int Compare(Project x, Project y) => StringComparer.OrdinalIgnoreCase.Compare(x.name, y.name);
    }

    /// <summary>
    /// Orders models by name, ignoring case.
    /// </summary>
    internal class ModelCompare : IComparer<Model>
    {
        public int Compare(Model x, Model y) => StringComparer.OrdinalIgnoreCase.Compare(x.name, y.name);
    }
}
