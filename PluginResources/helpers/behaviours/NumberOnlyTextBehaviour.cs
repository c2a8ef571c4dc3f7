/*
 * Registers an attached boolean AllowOnlyNumbers, defaulting to false, with the static get and set
 * accessors XAML needs to assign and read it on any element.
 */
using System.Windows;

namespace PluginResources.helpers.behaviours
{
    class NumberOnlyTextBehaviour
    {
        public static readonly DependencyProperty AllowOnlyNumbersProperty =
            DependencyProperty.RegisterAttached("AllowOnlyNumbers", typeof(bool), typeof(NumberOnlyTextBehaviour), new PropertyMetadata(false));
        public static bool GetAllowOnlyNumbers(DependencyObject obj)
        {
            return (bool)obj.GetValue(AllowOnlyNumbersProperty);
        }

        public static void SetAllowOnlyNumbers(DependencyObject obj, bool value)
        {
            obj.SetValue(AllowOnlyNumbersProperty, value);
        }
    }
}
