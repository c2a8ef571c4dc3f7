using System.Windows.Media.Imaging;

namespace PluginResources.viewModels
{
	/// <summary>
	/// A teamspace, project or model entry on the model selection page.
	/// </summary>
	public interface IDisplayItems
	{
		string Name { get; }
		BitmapImage Avatar { get; }
		string BackgroundCol { get; }
		/// <summary>
		/// Whether the entry stays shown when only favourite models are listed.
		/// </summary>
		bool HasStarredItems();
	}
}
