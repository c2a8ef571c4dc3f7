/*
 * Lets XAML attach a command to a TextBlock's left-button release. Setting the Command property
 * hooks one shared static handler to the TextBlock, and clearing it unhooks the handler. On each
 * release the handler executes the command with the parameter. Targets other than TextBlock store
 * both values but never get the handler.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PluginResources.helpers.behaviours
{
    class MouseLeftButtonUpBehaviour
    {
        public static DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(MouseLeftButtonUpBehaviour), new UIPropertyMetadata(CommandChanged));

        public static DependencyProperty CommandParameterProperty =
            DependencyProperty.RegisterAttached("CommandParameter", typeof(object), typeof(MouseLeftButtonUpBehaviour), new UIPropertyMetadata(null));

        public static void SetCommand(DependencyObject target, ICommand value)
        {
            target.SetValue(CommandProperty, value);
        }

        public static object GetCommand(DependencyObject target)
        {
            return target.GetValue(CommandProperty);
        }

        public static void SetCommandParameter(DependencyObject target, object value)
        {
            target.SetValue(CommandParameterProperty, value);
        }

        public static object GetCommandParameter(DependencyObject target)
        {
            return target.GetValue(CommandParameterProperty);
        }

        /// <summary>
        /// Subscribes only on a null-to-value change and unsubscribes only on value-to-null, so
        /// each TextBlock holds the handler at most once. Swapping one command for another keeps
        /// the existing subscription.
        /// </summary>
        private static void CommandChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            if (target is TextBlock control)
            {
                if ((e.NewValue != null) && (e.OldValue == null))
                {
                    control.MouseLeftButtonUp += OnMouseLeftButtonUp;
                }
                else if ((e.NewValue == null) && (e.OldValue != null))
                {
                    control.MouseLeftButtonUp -= OnMouseLeftButtonUp;
                }
            }
        }

        /// <summary>
        /// Command and parameter are read from the TextBlock at event time, so a command swapped in
        /// later is the one that runs.
        /// </summary>
        private static void OnMouseLeftButtonUp(object sender, RoutedEventArgs e)
        {
            TextBlock control = sender as TextBlock;
            ICommand command = (ICommand)control.GetValue(CommandProperty);
            object commandParameter = control.GetValue(CommandParameterProperty);
            command.Execute(commandParameter);
        }
    }
}
