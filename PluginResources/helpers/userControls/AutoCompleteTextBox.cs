/*
 * Autocomplete box whose drop-down opens on focus when the text is blank and otherwise changes
 * only through ForceDropDownClose. ForceDropDownClose briefly removes the handler that cancels
 * every close. Suggestions match the start of the typed text.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PluginResources.helpers.userControls
{
	public class AutoCompleteTextBox : AutoCompleteBox
    {
        public AutoCompleteTextBox() : base()
        {
            FilterMode = AutoCompleteFilterMode.StartsWith;
            GotFocus += OnAutoCompleteBoxGotFocus;
            DropDownClosing += OnAutoCompleteBoxDropDownClosing;
            KeyUp += OnAutoCompleteBoxKeyUp;
            LostFocus += OnAutoCompleteBoxLostFocus;
        }

        private void OnAutoCompleteBoxGotFocus(object sender, RoutedEventArgs e)
        {
			// Do not automatically popup a drop down if the AutoCompleteBox has been focused with existing text
            if (string.IsNullOrWhiteSpace(Text))
            {
                // The popup is not public, so its IsOpen state is read by reflection on the base
                // type, and the list is opened only when that state reads false.
                var popupPropertyInfo = typeof(AutoCompleteBox).GetProperty("DropDownPopup", BindingFlags.NonPublic | BindingFlags.Instance);
                object popup = popupPropertyInfo.GetValue(this);
                PropertyInfo isOpenProperty = popup.GetType().GetProperty("IsOpen", typeof(bool));
                bool? isOpenValue = isOpenProperty.GetValue(popup) as bool?;
                if (isOpenValue == false)
                {
                    // Opening is queued on the dispatcher, so it runs after the focus event has
                    // been handled.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        IsDropDownOpen = true;
                    }));
                }
            }
        }

        private void OnAutoCompleteBoxDropDownClosing(object sender, RoutedPropertyChangingEventArgs<bool> e)
        {
            // Do not allow AutoCompleteBox to control IsDropDownOpen
            e.Cancel = true;
        }

		// Hide DropdownPopup when 'Enter' or 'Escape' is pressed
        private void OnAutoCompleteBoxKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape || e.Key == Key.Return)
            {
                ForceDropDownClose();
            }
        }

		// Hide DropdownPopup if focus is lost
        private void OnAutoCompleteBoxLostFocus(object sender, RoutedEventArgs e)
        {
            ForceDropDownClose();
        }

        private void ForceDropDownClose()
        {
            // The cancelling handler has to be detached first or it would cancel this close too;
            // it is reattached right after.
            DropDownClosing -= OnAutoCompleteBoxDropDownClosing;
            IsDropDownOpen = false;
            DropDownClosing += OnAutoCompleteBoxDropDownClosing;
        }

    }
}
