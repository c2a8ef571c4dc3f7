// Stand-in for the WPF Toolkit's AutoCompleteBox (not served), written for AutoCompleteTextBox and the
// views: a text box with a drop-down list filtered by FilterMode/ItemFilter, Populated after each
// filtering, and a DropDownClosing event that can cancel the close.
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace System.Windows.Controls
{
	public enum AutoCompleteFilterMode { None, StartsWith, Contains, Custom }

	public delegate bool AutoCompleteFilterPredicate<T>(string search, T item);

	public delegate void PopulatedEventHandler(object sender, PopulatedEventArgs e);

	public class PopulatedEventArgs : RoutedEventArgs
	{
		public IEnumerable Data { get; }

		public PopulatedEventArgs(IEnumerable data)
		{
			Data = data;
		}
	}

	public delegate void RoutedPropertyChangingEventHandler<T>(object sender, RoutedPropertyChangingEventArgs<T> e);

	public class RoutedPropertyChangingEventArgs<T> : RoutedEventArgs
	{
		public T OldValue { get; }
		public T NewValue { get; }
		public bool Cancel { get; set; }

		public RoutedPropertyChangingEventArgs(T oldValue, T newValue)
		{
			OldValue = oldValue;
			NewValue = newValue;
		}
	}

	public class AutoCompleteBox : UserControl
	{
		public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(AutoCompleteBox),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((AutoCompleteBox)d).SetBoxText((string)e.NewValue)));
		public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(AutoCompleteBox),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
		public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(AutoCompleteBox));
		public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(AutoCompleteBox),
			new PropertyMetadata(null, (d, e) => ((AutoCompleteBox)d).list.ItemTemplate = (DataTemplate)e.NewValue));
		public static readonly DependencyProperty FilterModeProperty = DependencyProperty.Register("FilterMode", typeof(AutoCompleteFilterMode), typeof(AutoCompleteBox),
			new PropertyMetadata(AutoCompleteFilterMode.StartsWith));
		public static readonly DependencyProperty ItemFilterProperty = DependencyProperty.Register("ItemFilter", typeof(AutoCompleteFilterPredicate<object>), typeof(AutoCompleteBox),
			new PropertyMetadata(null, (d, e) => ((AutoCompleteBox)d).FilterMode = AutoCompleteFilterMode.Custom));
		public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(AutoCompleteBox),
			new PropertyMetadata(false, (d, e) => ((AutoCompleteBox)d).DropDownChanged((bool)e.OldValue, (bool)e.NewValue)));

		public event PopulatedEventHandler Populated;
		public event RoutedPropertyChangingEventHandler<bool> DropDownClosing;

		private readonly TextBox box = new TextBox();
		private readonly ListBox list = new ListBox { MaxHeight = 240 };
		private readonly Popup popup;
		private bool updating;

		public AutoCompleteBox()
		{
			popup = new Popup { Child = list, PlacementTarget = box, Placement = PlacementMode.Bottom, StaysOpen = true };
			var grid = new Grid();
			grid.Children.Add(box);
			grid.Children.Add(popup);
			Content = grid;
			box.TextChanged += (s, e) =>
			{
				if (updating)
					return;
				updating = true;
				SetCurrentValue(TextProperty, box.Text);
				updating = false;
				// Typed text always clears SelectedItem in this stub, whereas the toolkit's
				// AutoCompleteBox sets SelectedItem to an item whose text equals the typed text.
				SetCurrentValue(SelectedItemProperty, null);
				TextUpdated();
			};
			box.PreviewKeyDown += OnBoxKeyDown;
			// Picking with the mouse keeps the focus in the text box.
			list.PreviewMouseLeftButtonDown += (s, e) =>
			{
				if (ItemsControl.ContainerFromElement(list, (DependencyObject)e.OriginalSource) is ListBoxItem item)
				{
					Select(list.ItemContainerGenerator.ItemFromContainer(item));
					e.Handled = true;
				}
			};
		}

		public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
		public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
		public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
		public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
		public AutoCompleteFilterMode FilterMode { get => (AutoCompleteFilterMode)GetValue(FilterModeProperty); set => SetValue(FilterModeProperty, value); }
		public AutoCompleteFilterPredicate<object> ItemFilter { get => (AutoCompleteFilterPredicate<object>)GetValue(ItemFilterProperty); set => SetValue(ItemFilterProperty, value); }
		public bool IsDropDownOpen { get => (bool)GetValue(IsDropDownOpenProperty); set => SetValue(IsDropDownOpenProperty, value); }

		private Popup DropDownPopup => popup;

		private void SetBoxText(string text)
		{
			if (updating)
				return;
			updating = true;
			box.Text = text ?? string.Empty;
			box.CaretIndex = box.Text.Length;
			updating = false;
			TextUpdated();
		}

		/// <summary>
		/// Any new text, typed or set, filters the items again; empty text shows none.
		/// </summary>
		private void TextUpdated()
		{
			if (string.IsNullOrEmpty(Text))
			{
				list.ItemsSource = null;
				IsDropDownOpen = false;
				UpdatePopup();
			}
			else
			{
				Populate();
			}
		}

		private bool Matches(string search, object item)
		{
			string text = item?.ToString() ?? string.Empty;
			switch (FilterMode)
			{
				case AutoCompleteFilterMode.StartsWith:
					return text.StartsWith(search, StringComparison.CurrentCultureIgnoreCase);
				case AutoCompleteFilterMode.Contains:
					return text.IndexOf(search, StringComparison.CurrentCultureIgnoreCase) >= 0;
				case AutoCompleteFilterMode.Custom:
					return ItemFilter == null || ItemFilter(search, item);
				default:
					return true;
			}
		}

		private void Populate()
		{
			string search = Text ?? string.Empty;
			var found = new List<object>();
			if (ItemsSource != null)
			{
				foreach (object item in ItemsSource)
				{
					if (Matches(search, item))
						found.Add(item);
				}
			}
			list.ItemsSource = found;
			// No cancellable Populating event comes before Populated in this stub, unlike the
			// toolkit's AutoCompleteBox, where a Populating handler can cancel the filtering.
			Populated?.Invoke(this, new PopulatedEventArgs(found));
			IsDropDownOpen = found.Count > 0;
			UpdatePopup();
		}

		/// <summary>
		/// The popup shows only while the drop-down is open and has items to show.
		/// </summary>
		private void UpdatePopup()
		{
			list.MinWidth = box.ActualWidth;
			popup.IsOpen = IsDropDownOpen && list.HasItems;
		}

		/// <summary>
		/// The picked item's text goes into the box without filtering the list again.
		/// </summary>
		private void Select(object item)
		{
			updating = true;
			list.SelectedItem = item;
			SetCurrentValue(SelectedItemProperty, item);
			SetCurrentValue(TextProperty, item?.ToString());
			box.Text = Text ?? string.Empty;
			box.CaretIndex = box.Text.Length;
			updating = false;
		}

		private void OnBoxKeyDown(object sender, KeyEventArgs e)
		{
			if (!popup.IsOpen || list.Items.Count == 0 || (e.Key != Key.Down && e.Key != Key.Up))
				return;
			int index = list.SelectedIndex + (e.Key == Key.Down ? 1 : -1);
			Select(index < 0 || index >= list.Items.Count ? null : list.Items[index]);
			e.Handled = true;
		}

		private void DropDownChanged(bool oldValue, bool newValue)
		{
			if (updating)
				return;
			if (!newValue)
			{
				var args = new RoutedPropertyChangingEventArgs<bool>(oldValue, newValue);
				DropDownClosing?.Invoke(this, args);
				if (args.Cancel)
				{
					updating = true;
					SetCurrentValue(IsDropDownOpenProperty, oldValue);
					updating = false;
					return;
				}
			}
			UpdatePopup();
		}
	}
}
