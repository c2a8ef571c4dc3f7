/*
 * ResourceEntry wraps a remote resource for display, copying its name and link once at
 * construction and reading ID and size from the wrapped resource. AddResourceEntry builds on the
 * empty form to hold a resource the user is still entering, raising change notifications so a
 * bound form updates as type and location change.
 */
using repoInterface;

namespace PluginResources.dataStructures
{
	/// <summary>
	/// Construction goes through the parameterless base constructor, so ID stays null and Size
	/// stays empty for an entry being added.
	/// </summary>
	public class AddResourceEntry : ResourceEntry, System.ComponentModel.INotifyPropertyChanged
	{
		private ResourceType resourceType;
		private string resourceLocation;
		private bool isBusy;

		public string ResourceNamePlaceholder { get => "alsaTor"; }
		public string ResourceLocationPlaceholder { 
			get
            {
                // The placeholder text is shown only for URL resources.
                if (ResourceType == ResourceType.Link)
                {
					return "https://platform.example/";
				}
				return string.Empty;
			}
		}

		public ResourceType ResourceType { 
			get => resourceType; 
			set
            {
				resourceType = value;
				OnPropertyChanged("ResourceType");
				// Changing the type changes which placeholder applies, so both names are raised.
				OnPropertyChanged("ResourceLocationPlaceholder");
			}
		}
		public string ResourceLocation {
			get => resourceLocation;
			set
			{
				resourceLocation = value;
				OnPropertyChanged("ResourceLocation");
				// The name is filled in from the file name only for file resources with no name
				// yet, so a name the user typed is kept.
				if (ResourceType == ResourceType.File && string.IsNullOrEmpty(Name))
				{
					Name = System.IO.Path.GetFileNameWithoutExtension(ResourceLocation);
					OnPropertyChanged("Name");
				}
			}
		}

		public bool IsBusy {
			get => isBusy;
			set
			{
				isBusy = value;
				OnPropertyChanged("IsBusy");
			}
		}

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string propertyName)
		{
			System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null) handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
		}
	}

	public class ResourceEntry
    {
		private Resource _resource;

		public string Name { get; set; }
		public string ID
		{
			get => _resource?._id;
		}

		/// <summary>
		/// An entry counts as a link whenever Link is non-empty, which also picks the icon glyph
		/// and blanks the size.
		/// </summary>
		public bool IsLink
		{
			get => !string.IsNullOrEmpty(Link);
		}

		public string ResourceIcon
		{
			get => IsLink? "\uF0C1" : "\uF15C";
		}

		public string Size
		{
			get => IsLink || _resource == null ? string.Empty : Utility.BytesToSizeString(_resource.size);
		}

		public string Link { get; set; }

		public ResourceEntry(Resource res)
        {
			_resource = res;
			// The resource must not be null, because this dereferences it.
			Name = _resource.name;
			Link = _resource.link;
		}

		public ResourceEntry()
        {
        }
    }
}
