/*
 * Formats an integer alert count for display, capping it at the label "99+" for counts above 99.
 * Values that are not Int32, including null, yield DependencyProperty.UnsetValue, so the binding
 * falls back to its FallbackValue or default. The conversion works one way only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace BrariVan.Toolbar.UI.Converters
{
    [ValueConversion(typeof(Int32), typeof(String))]
    internal sealed class AlertsCountToStringConverter : IValueConverter
    {
        private const int MaximumAlertsCount = 99;
        private const string MaximumAlertsLabel = "99+";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Int32)
            {
                var alertsCount = (int)value;

                // Example: 99 shows "99" and 100 shows "99+"; negative counts are not capped and
                // are formatted as they are.
                if (alertsCount > MaximumAlertsCount)
                    return MaximumAlertsLabel;

                // Formatted with the culture the binding supplies.
                return alertsCount.ToString(culture);
            }

            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
