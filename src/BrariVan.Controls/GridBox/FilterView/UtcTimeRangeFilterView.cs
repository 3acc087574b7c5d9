/*
 * Range filter over nullable UtcTime whose raw values are CompositeDate objects. Parsing accepts
 * only a CompositeDate with null or empty Text and takes its Date. A raw value is empty when it is
 * null or a CompositeDate reporting IsEmpty. Restoring wraps each applied time in a new
 * CompositeDate rather than text. The ordering check applies only when both times are present.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using BrariVan.Controls.DateBox;

namespace BrariVan.Controls.GridBox.FilterView
{
    public class UtcTimeRangeFilterView : RangeFilterView<UtcTime?>
    {
        static UtcTimeRangeFilterView()
        {
            DefaultStyleKeyProperty
                .OverrideMetadata(typeof(UtcTimeRangeFilterView),
                    new FrameworkPropertyMetadata(typeof(UtcTimeRangeFilterView)));
        }

        protected override int Compare(UtcTime? x, UtcTime? y)
        {
            if (!x.HasValue || !y.HasValue)
                return 0;

            return Comparer<UtcTime?>.Default.Compare(x, y);
        }

        protected override bool TryParse(object rawValue, out UtcTime? value)
        {
            if (rawValue == null)
                return base.TryParse(null, out value);

            // Any other raw type, including a string, is a parse error for this view.
            if (!(rawValue is CompositeDate))
            {
                value = null;
                return false;
            }

            var compositeDate = (CompositeDate)rawValue;
            // A CompositeDate with non-empty Text is rejected; otherwise only its Date becomes the
            // value.
            if (!string.IsNullOrEmpty(compositeDate.Text))
            {
                value = null;
                return false;
            }

            value = compositeDate.Date;
            return true;
        }

        protected override bool IsEmptyValue(object value)
        {
            // Null and IsEmpty composite dates are empty; everything else falls to the base, which
            // returns false.
            if (value != null && !(value is CompositeDate && ((CompositeDate)value).IsEmpty))
                return base.IsEmptyValue(value);
            return true;
        }

        /// <summary>
        /// Restoring a CompositeDate instead of the base's ToString text keeps the raw value in the
        /// one form this view's TryParse accepts on the next apply.
        /// </summary>
        protected override void RestoreMinValue()
        {
            if (AppliedMinValue != null)
            {
                MinValue = new CompositeDate(AppliedMinValue.Value);
            }
            else
            {
                MinValue = null;
            }
        }

        protected override void RestoreMaxValue()
        {
            if (AppliedMaxValue != null)
            {
                MaxValue = new CompositeDate(AppliedMaxValue.Value);
            }
            else
            {
                MaxValue = null;
            }
        }
    }
}
