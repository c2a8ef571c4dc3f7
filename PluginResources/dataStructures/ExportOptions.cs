/*
 * Settings for one export run: destination path (empty by default), units, level of detail
 * (Utility's default), textures, whether materials may be overridden, and the 2D views to include.
 */
using repoInterface;
using System.Collections.Generic;
using static PluginResources.Utility;

namespace PluginResources.dataStructures
{
	public class ExportOptions
	{
		public string DestPath { get; set; } = "";
		public Units Units { get; set; }
		public LevelOfDetail LevelOfDetail { get; set; } = DefaultLevelOfDetail;
		public bool ExportTextures { get; set; }
		public bool CanOverrideMaterial { get; set; } = true;
		public List<Exportable2DView> Exportable2DViews { get; set; } = new List<Exportable2DView>();
	}
}
