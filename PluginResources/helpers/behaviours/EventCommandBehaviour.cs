/*
 * Lets XAML run a command when any event of an element fires, naming the event by string. Setting
 * the Event attached property subscribes one shared static handler to that event through
 * reflection; Command and CommandParameter are only read when the event fires, so they may be set
 * in any order and changed later.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace PluginResources.helpers.behaviours
{
    /// <summary>
    /// Runs a bound command when the named event of the element fires. The command gets
    /// CommandParameter when one is set, otherwise the event's arguments.
    /// </summary>
    class EventCommandBehaviour
    {
        public static readonly DependencyProperty EventProperty =
            DependencyProperty.RegisterAttached("Event", typeof(string), typeof(EventCommandBehaviour), new PropertyMetadata(null, EventChanged));

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(EventCommandBehaviour), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.RegisterAttached("CommandParameter", typeof(object), typeof(EventCommandBehaviour), new PropertyMetadata(null));

        public static string GetEvent(DependencyObject target) => (string)target.GetValue(EventProperty);
        public static void SetEvent(DependencyObject target, string value) => target.SetValue(EventProperty, value);
        public static ICommand GetCommand(DependencyObject target) => (ICommand)target.GetValue(CommandProperty);
        public static void SetCommand(DependencyObject target, ICommand value) => target.SetValue(CommandProperty, value);
        public static object GetCommandParameter(DependencyObject target) => target.GetValue(CommandParameterProperty);
        public static void SetCommandParameter(DependencyObject target, object value) => target.SetValue(CommandParameterProperty, value);

        /// <summary>
        /// Found once by reflection; its (object, EventArgs) signature lets CreateDelegate bind it
        /// to any event whose argument type derives from EventArgs.
        /// </summary>
        private static readonly MethodInfo handler = typeof(EventCommandBehaviour).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Static);

        private static void EventChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            // Set once in XAML; the event's own handler type is bound to the shared handler.
            EventInfo eventInfo = target.GetType().GetEvent((string)e.NewValue);
            // If the target's runtime type has no event of that name, GetEvent returns null and
            // this line throws.
            eventInfo.AddEventHandler(target, Delegate.CreateDelegate(eventInfo.EventHandlerType, handler));
        }

        private static void OnEvent(object sender, EventArgs e)
        {
            var target = (DependencyObject)sender;
            ICommand command = GetCommand(target);
            // ReadLocalValue rather than GetCommandParameter, so a parameter set explicitly to
            // null is still passed as null instead of the event's arguments.
            object parameter = target.ReadLocalValue(CommandParameterProperty) == DependencyProperty.UnsetValue ? e : GetCommandParameter(target);
            // With no command bound, or CanExecute false, the event is ignored.
            if (command != null && command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }
    }
}
