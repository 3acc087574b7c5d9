/*
 * Turns a selected date into the blackout range for a calendar, spanning its month padded by 14
 * days on each side. The forward direction never pushes a value. Additions are capped at
 * UtcTime.MaxValue, and padding before the month is skipped only in the first month of year 1.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace BrariVan.Controls.Converters
{
    internal sealed class DateToCalendarDateRangeConverter : IValueConverter
    {
        public object Convert(object value,
                              Type targetType,
                              object parameter,
                              CultureInfo culture)
        {
            // DoNothing leaves the target untouched, so only ConvertBack produces a range.
            return Binding.DoNothing;
        }

        public object ConvertBack(object value,
                                  Type targetType,
                                  object parameter,
                                  CultureInfo culture)
        {
            if (value is DateTime)
            {
                value = UtcTime.AssumeUtc((DateTime)value);
            }

            if (!(value is UtcTime))
            {
                return null;
            }

            var selectedDate = (UtcTime)value;
            // The default UtcTime counts as no selection.
            if (selectedDate == default(UtcTime))
            {
                return null;
            }

            var monthStartDate = new UtcTime(selectedDate.Year, selectedDate.Month, 1);
            var displayDelta = 0;

            // Padding backwards from the first month of year 1 would go below the smallest date,
            // so the delta stays zero there.
            if (monthStartDate.Year > 1 || monthStartDate.Month > 1)
            {
                displayDelta = -14;
            }

            var monthEndDate = CalculateEndDateByStartDate(monthStartDate);

            return new CalendarDateRange((DateTime)monthStartDate.AddDays(displayDelta), (DateTime)monthEndDate);
        }

        private static UtcTime CalculateEndDateByStartDate(UtcTime start)
        {
            // For a date in mid-March, the start is March 1st and the end is April 1st plus 14
            // days, giving April 15th.
            return AddBounded(AddBounded(start, (x, n) => x.AddMonths(n), 1, UtcTime.MaxValue), (x, n) => x.AddDays(n), 14, UtcTime.MaxValue);
        }

        private static UtcTime AddBounded(UtcTime init, Func<UtcTime, int, UtcTime> add, int delta, UtcTime upperBoundary)
        {
            // Subtracting delta from the boundary tests for overflow without ever exceeding it; if
            // init is past that point the boundary itself is returned.
            return add(upperBoundary, -delta) < init ? upperBoundary : add(init, delta);
        }
    }
}
