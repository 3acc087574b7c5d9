/*
 * Range filter over nullable decimals. Blank text counts as an empty bound and is passed to the
 * base parser; any other string goes through decimal.TryParse using the current culture. A missing
 * bound compares equal to anything.
 */
using System.Collections.Generic;
using System.Windows;

namespace BrariVan.Controls.GridBox.FilterView
{
    public class IntRangeFilterView : RangeFilterView<decimal?>
    {
        static IntRangeFilterView()
        {
            DefaultStyleKeyProperty
                .OverrideMetadata(typeof(IntRangeFilterView),
                    new FrameworkPropertyMetadata(typeof(IntRangeFilterView)));
        }

        protected override int Compare(decimal? x, decimal? y)
        {
            // With min 5 and no max this returns 0, so only two present bounds can produce the
            // min-above-max error.
            if (!x.HasValue || !y.HasValue)
                return 0;

            return Comparer<decimal?>.Default.Compare(x, y);
        }

        protected override bool TryParse(object rawValue, out decimal? value)
        {
            var text = rawValue as string;
            // Null, empty and whitespace strings are delegated to the base parser; non-string raw
            // values are parsed there as well.
            if (string.IsNullOrWhiteSpace(text))
                return base.TryParse(rawValue, out value);

            decimal parsed;
            if (!decimal.TryParse(text, out parsed))
            {
                value = null;
                return false;
            }

            value = parsed;
            return true;
        }

        protected override bool IsEmptyValue(object value)
        {
            // Null and whitespace strings count as empty, which the base uses to enable apply and
            // to rebuild OnlyMinValue on opening.
            if(value == null || value is string && string.IsNullOrWhiteSpace((string) value))
                return true;
            return base.IsEmptyValue(value);
        }
    }
}
