/*
 * Multi-binding converter that reports whether a bound date appears in a bound collection of
 * UtcTime values. The DateTime is wrapped with UtcTime.AssumeUtc and then matched by equality. Any
 * missing or mistyped input gives false.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace BrariVan.Controls.Converters
{
    internal sealed class DateIsInRangeMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values,
                              Type targetType,
                              object parameter,
                              CultureInfo culture)
        {
            if (values == null ||
                values.Length != 2)
            {
                // A null array or a count other than two is reported as not in range.
                return false;
            }

            // The as casts yield null for mismatched types, and the check on the next line turns
            // that into false.
            var range = values[0] as IEnumerable<UtcTime>;
            var date = values[1] as DateTime?;
            return range != null && date != null && IsItemInRange(UtcTime.AssumeUtc(date.Value), range);
        }

        public object[] ConvertBack(object value,
                                    Type[] targetTypes,
                                    object parameter,
                                    CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private static bool IsItemInRange(UtcTime item, IEnumerable<UtcTime> range)
        {
            // Enumerable.Contains uses the default equality of UtcTime and hands off to the
            // collection's own Contains when it has one.
            return range.Contains(item);
        }
    }
}
