/*
 * Holds the fixed id, name and type of a 2D view offered for export.
 */
namespace PluginResources.dataStructures
{
	public class Exportable2DView
	{
		public Exportable2DView(int id, string name, string type)
		{
			Id = id;
			Name = name;
			Type = type;
		}

		public int Id { get; }
		public string Name { get; }
		public string Type { get; }
	}
}
