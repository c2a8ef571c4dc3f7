using System.Windows;

namespace PluginResources.views
{
    /// <summary>
    /// Modal message with a check box and an OK button.
    /// </summary>
    public partial class CheckBoxDialog : Window
    {
        public CheckBoxDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the dialog and waits for it to close; true only when the box was ticked.
        /// </summary>
        public static bool LaunchCheckBoxDialog(string title, string message, string checkBoxText)
        {
            var dialog = new CheckBoxDialog { Title = title };
            dialog.message.Text = message;
            dialog.checkBox.Content = checkBoxText;
            dialog.ShowDialog();
            return dialog.checkBox.IsChecked == true;
        }
    }
}
