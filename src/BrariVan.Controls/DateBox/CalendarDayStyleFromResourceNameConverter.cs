namespace BrariVan.Controls.DateBox
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    using global::Common.Logging;

    using BrariVan.Controls.Resources;

    /// <summary>
    /// The class allows to dynamically attach styles to calendar dates via defined resource items.
    /// </summary>
    public class CalendarDayStyleFromResourceNameConverter : IMultiValueConverter
    {
        #region Constants and Fields

        /// <summary>
        /// The logger.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger("BrariVan.Controls");

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// The convert.
        /// </summary>
        /// <param name="values">
        /// The value.
        /// </param>
        /// <param name="targetType">
        /// The target type.
        /// </param>
        /// <param name="parameter">
        /// The parameter.
        /// </param>
        /// <param name="culture">
        /// The culture.
        /// </param>
        /// <returns>
        /// The converted value object.
        /// </returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Expects the values in this order: the style registry, the day's date, and the
            // element used for resource lookup. Missing or wrongly typed entries turn into null
            // through the casts and give a null result instead of an exception.
            var calendarDayButtonDate = values[1] as DateTime?;
            UtcTime? date = null;
            if (calendarDayButtonDate.HasValue)
            {
                // Registry keys are UtcTime values, so the button's DateTime is wrapped the same
                // way before lookup.
                date = UtcTime.AssumeUtc(calendarDayButtonDate.Value);
            }

            var dayStylesRegistry = values[0] as Dictionary<UtcTime, ResourceKey>;
            var dayButton = values[2] as FrameworkElement;
            ResourceKey key;
            if (date.HasValue && dayStylesRegistry != null && dayButton != null
                && dayStylesRegistry.TryGetValue(date.Value, out key))
            {
                // TryFindResource searches upward from the day button and then application
                // resources, and returns null rather than throwing when the key is absent.
                var style = dayButton.TryFindResource(key) as CalendarDateStyleInfo;
                if (style == null)
                {
                    // A missing resource, or one that is not a CalendarDateStyleInfo, is only
                    // logged. Null is still returned, so the day gets no extra style.
                    Logger.WarnFormat(
                        Messages.ResourceNotFoundWarningLogMessage,
                        key.ToString(),
                        typeof(CalendarDateStyleInfo),
                        typeof(CalendarDayStyleFromResourceNameConverter));
                }

                return style;
            }

            // Days without a registry entry get no extra style.
            return null;
        }

        /// <summary>
        /// The <see cref="ConvertBack"/> is not implemented for <see cref="CalendarDayStyleFromResourceNameConverter"/>.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <param name="targetTypes">
        /// The target types.
        /// </param>
        /// <param name="parameter">
        /// The parameter.
        /// </param>
        /// <param name="culture">
        /// The culture.
        /// </param>
        /// <returns>
        /// Never returns.
        /// </returns>
        /// <exception cref="NotSupportedException">
        /// The method is not implemented.
        /// </exception>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
