using System;
using System.Globalization;
using System.Windows.Data;
using PluginResources.viewModels.helpers;

namespace PluginResources.helpers.converters
{
    /// <summary>
    /// Shows a Levels or RiskLevels value by its Description; a value without one shows empty.
    /// </summary>
    public class EnumDescriptionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Enum e ? RiskHelper.GetRiskLevelString(e) ?? string.Empty : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
