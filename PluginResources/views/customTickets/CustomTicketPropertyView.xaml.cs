/*
 * Code-behind for a custom ticket property editor that closes combo-box drop-downs after a pick,
 * opens at most one image window, and filters numeric text boxes. PreviewTextInput and Pasting
 * both run NumTextInputValid and block input it rejects, while TextChanged turns whitespace-only
 * text into null.
 */
using System.Windows.Controls;
using System.Windows.Input;
using PluginResources.helpers.userControls;

namespace PluginResources.views.customTickets
{
    /// <summary>
    /// Interaction logic for CustomTicketPropertyView.xaml
    /// </summary>
    public partial class CustomTicketPropertyView : UserControl
    {
        public CustomTicketPropertyView()
        {
            InitializeComponent();
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ListBox asListBox)
            {
                // The ListBox sits inside a ComboBox template, so its TemplatedParent is the
                // ComboBox whose drop-down is closed once a selection is made.
                if (asListBox.TemplatedParent is ComboBox parentControl && parentControl.IsDropDownOpen)
                {
                    parentControl.IsDropDownOpen = false;
                }
            }
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // ImageWindow.IsOpen is static, so only one image window is shown at a time, and it
            // shares this view's DataContext.
            if (ImageWindow.IsOpen)
            {
                return;
            }

            ImageWindow imageWindow = new ImageWindow
            {
                DataContext = DataContext
            };
            imageWindow.Show();
        }

        private void NumTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                if (string.IsNullOrWhiteSpace(textBox.Text))
                {
                    textBox.Text = null;
                    e.Handled = true;
                }
            }
        }

        private bool NumTextInputValid(TextBox textBox, string change)
        {
            string text = textBox.Text;
            // A dot is checked without being appended. With text "12", "." passes because "12"
            // parses, but in an empty box it is rejected because empty text does not parse.
            if (change == ".")
            {
                if (text.Contains("."))
                {
                    return false;
                }
            }
            else
            {
                // Other input is appended at the end. "3.5" plus "7" gives "3.57", which is
                // accepted, while "3.5" plus "a" gives "3.5a", which is rejected.
                text += change;
            }

            return double.TryParse(text, out double value);
        }

        private void NumTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                if (!NumTextInputValid(textBox, e.Text))
                {
                    e.Handled = true;
                }
            }
        }

        private void NumTextBox_Pasting(object sender, System.Windows.DataObjectPastingEventArgs e)
        {
            string pastedText = e.DataObject.GetData(typeof(string)).ToString();
            if (sender is TextBox textBox)
            {
                if (!NumTextInputValid(textBox, pastedText))
                {
                    // CancelCommand stops the paste itself.
                    e.CancelCommand();
                    e.Handled = true;
                }
            }
        }
    }
}
