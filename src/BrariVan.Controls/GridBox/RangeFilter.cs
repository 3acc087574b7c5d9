/*
 * Filters rows by an inclusive lower and/or upper bound on a value taken from each row. MinValue,
 * MaxValue and Type are dependency properties, and a change to any of them goes through
 * OnFilterChanged. That method recomputes IsEmpty and the watermark text before notifying the
 * base. Match converts each row value to the bound's runtime type before comparing, and UtcTime
 * values are cut to their date.
 */
using System;
using System.Windows;
using BrariVan.Common;
using BrariVan.Common.Times;

#pragma warning disable 693

namespace BrariVan.Controls.GridBox
{
    public class RangeFilter : BindableFilter, IRangeFilter
    {
        public static readonly DependencyProperty TypeProperty =
            DependencyProperty.Register("Type", typeof (object), typeof (RangeFilter),
                new PropertyMetadata(typeof (int), OnFilterStateChanged));

        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof (object), typeof (RangeFilter),
                new PropertyMetadata(null, OnFilterStateChanged));

        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof (object), typeof (RangeFilter),
                new PropertyMetadata(null, OnFilterStateChanged));

        public Type Type
        {
            get { return (Type) GetValue(TypeProperty); }
            set { SetValue(TypeProperty, value); }
        }

        public object MaxValue
        {
            get { return GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public object MinValue
        {
            get { return GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        /// <summary>
        /// A missing evaluator or two unset bounds means every row matches, while a row whose value
        /// is null fails whenever a bound is set.
        /// </summary>
        public override  bool Match(object row)
        {
            if (ValueEvaluator == null)
            {
                return true;
            }

            if (MinValue == null && MaxValue == null)
            {
                return true;
            }

            var value = ComputeBindingValue(row);

            if (value == null)
            {
                return false;
            }

            // Bounds are inclusive: a value equal to MinValue or MaxValue passes, and only a value
            // strictly outside is rejected.
            if (MinValue != null && Compare(MinValue, value) > 0)
            {
                return false;
            }

            if (MaxValue != null && Compare(MaxValue, value) < 0)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Each assignment fires its own property-changed callback, so clearing two set bounds
        /// notifies twice.
        /// </summary>
        public override void Clear()
        {
            MinValue = null;
            MaxValue = null;
        }

        /// <summary>
        /// Equal bounds print as one value. Min 5 with no max gives "≥ 5", and min 1 with max 9
        /// gives "1 - 9".
        /// </summary>
        public override string ToString()
        {
            if (IsEmpty)
            {
                return string.Empty;
            }

            if (MinValue == null)
            {
                return string.Format("≤ {0}", ToFormatted(MaxValue));
            }
            if (MaxValue == null)
            {
                return string.Format("≥ {0}", ToFormatted(MinValue));
            }
            if (Equals(MinValue, MaxValue))
            {
                return string.Format("{0}", ToFormatted(MinValue));
            }
            return string.Format("{0} - {1}", ToFormatted(MinValue), ToFormatted(MaxValue));
        }

        protected override void OnFilterChanged()
        {
            // IsEmpty must be updated before ToString runs on the next line, because ToString
            // returns an empty string when IsEmpty is true.
            IsEmpty = MinValue == null && MaxValue == null;
            WatermarkText = ToString();
            base.OnFilterChanged();
        }

        private static void OnFilterStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RangeFilter) d).OnFilterChanged();
        }

        private static object ToFormatted(object value)
        {
            if (value is UtcTime)
            {
                return ((UtcTime) value).ToString(DateFormatting.Default);
            }

            return value;
        }

        /// <summary>
        /// The row value is converted to the limit's type, so a limit of int 5 and a string "7"
        /// compare as 5 and 7 and give a negative result. Convert.ChangeType throws if the value
        /// cannot be converted.
        /// </summary>
        private static int Compare(object limit, object valueToCompare)
        {
            Guard.ArgumentIsNotNull(limit, "limit");
            Guard.ArgumentIsNotNull(valueToCompare, "valueToCompare");

            if (limit.GetType() != valueToCompare.GetType())
            {
                valueToCompare = Convert.ChangeType(valueToCompare, limit.GetType());
            }

            valueToCompare = CutTimeFromUtcTime(valueToCompare);

            return ((IComparable) limit).CompareTo(valueToCompare);
        }

        /// <summary>
        /// Only the row value is cut to its date, so a limit that includes a time of day is
        /// compared against midnight of the row's date.
        /// </summary>
        private static object CutTimeFromUtcTime(object valueToCompare)
        {
            if (valueToCompare is UtcTime)
            {
                return ((UtcTime) valueToCompare).Date;
            }

            return valueToCompare;
        }
    }
}
