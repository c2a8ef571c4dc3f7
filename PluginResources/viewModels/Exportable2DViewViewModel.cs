/*
 * Wraps one exportable 2D view for a selectable list, exposing its Id, Name and Type and a
 * Selected flag that raises change notification.
 */
using PluginResources.dataStructures;
using PluginResources.helpers;

namespace PluginResources.viewModels
{
    public class Exportable2DViewViewModel : ViewModelBase
    {
        private bool selected;

        public Exportable2DViewViewModel(Exportable2DView element)
        {
            Id = element.Id;
            Name = element.Name;
            Element = element;
        }
        
        public int Id { get; }

        public string Name { get; }

        public bool Selected
        {
            get => selected;
            set
            {
                // Notification is raised only when the value actually changes, so setting the same
                // value again is silent.
                if (value != selected)
                {
                    selected = value;
                    OnPropertyChanged(nameof(Selected));
                }
            }
        }

        /// <summary>
        /// Type is read from Element on each access, not copied at construction like Id and Name.
        /// </summary>
        public string Type { get => Element.Type; }

        public Exportable2DView Element { get; }
    }
}
