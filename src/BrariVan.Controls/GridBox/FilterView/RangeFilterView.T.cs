/*
 * Generic range filter with raw editing values (MinValue and MaxValue, typed object) and typed
 * committed values (AppliedMinValue and AppliedMaxValue). ValidateAndParseValues is the one place
 * values are parsed: it runs the overridable TryParse on both raw values and adds an ordering
 * error when Compare puts min above max. The IDataErrorInfo indexer, the apply-enabled check and
 * the commit all call it. With OnlyMinValue set, the max is ignored and the min is applied as both
 * bounds. Opening restores the raw values from the applied ones and sets OnlyMinValue again when
 * both applied bounds are equal.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using BrariVan.Common;

namespace BrariVan.Controls.GridBox.FilterView
{
    public abstract class RangeFilterView<T> : BaseFilterView, IDataErrorInfo
    {
        /// <summary>
        /// Positive means x is above y; this is the only ordering that the validation uses.
        /// </summary>
        protected abstract int Compare(T x, T y);

        /// <summary>
        /// Matched against the columnName passed to the IDataErrorInfo indexer; each closed generic
        /// type computes it once.
        /// </summary>
        private static readonly string MinValuePropertyName = ExpressionExtensions.GetParameterName((RangeFilterView<T> i) => i.MinValue);

       private static readonly string MaxValuePropertyName = ExpressionExtensions.GetParameterName((RangeFilterView<T> i) => i.MaxValue);
       
        /// <summary>
        /// Only MinValue has a change callback, which clears OnlyMinValue when the min is emptied.
        /// </summary>
        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof (object),
                typeof (RangeFilterView<T>),
                new FrameworkPropertyMetadata(null, OnMinValueChanged){BindsTwoWayByDefault = true});

        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof (object),
                typeof (RangeFilterView<T>),
                new FrameworkPropertyMetadata(null){BindsTwoWayByDefault = true});
          
        public static readonly DependencyProperty AppliedMinValueProperty =
            DependencyProperty.Register("AppliedMinValue", typeof (T),
                typeof (RangeFilterView<T>),
                new FrameworkPropertyMetadata(default(T)){BindsTwoWayByDefault = true});

        public static readonly DependencyProperty AppliedMaxValueProperty =
            DependencyProperty.Register("AppliedMaxValue", typeof (T),
                typeof (RangeFilterView<T>),
                new FrameworkPropertyMetadata(default(T)){BindsTwoWayByDefault = true});

        public static readonly DependencyProperty OnlyMinValueProperty =
            DependencyProperty.Register("OnlyMinValue", typeof (bool),
                typeof (RangeFilterView<T>),
                new FrameworkPropertyMetadata(false){BindsTwoWayByDefault = true});

        protected RangeFilterView()
        {
        }

        public bool OnlyMinValue
        {
            get { return (bool) GetValue(OnlyMinValueProperty); }
            set { SetValue(OnlyMinValueProperty, value); }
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

        public T AppliedMinValue
        {
            get { return (T) GetValue(AppliedMinValueProperty); }
            set { SetValue(AppliedMinValueProperty, value); }
        }

        public T AppliedMaxValue
        {
            get { return (T) GetValue(AppliedMaxValueProperty); }
            set { SetValue(AppliedMaxValueProperty, value); }
        }

        string IDataErrorInfo.Error
        {
            get { return null; }
        }

        /// <summary>
        /// Re-parses both values on every query. A null or empty-string raw value reports no error,
        /// and the max reports none while OnlyMinValue is set.
        /// </summary>
        string IDataErrorInfo.this[string columnName]
        {
            get
            {
                T min;
                T max;
                string minError;
                string maxError;

                ValidateAndParseValues(out min, out max, out minError, out maxError);

                if (columnName == MinValuePropertyName)
                {
                    if (MinValue != null && !Equals(string.Empty, MinValue))
                        return minError;
                    return null;
                }

                if (columnName == MaxValuePropertyName)
                {
                    if (OnlyMinValue)
                        return null;

                    if (MaxValue != null && !Equals(string.Empty, MaxValue))
                        return maxError;
                    return null;
                }

                return null;
            }
        }

        /// <summary>
        /// Returns false when neither parsed bound differs from the applied one, so the base skips
        /// filter-changed. For example, with 1..5 applied, raw "1" and "5" return false, while a
        /// raw max of "7" sets AppliedMaxValue to 7 and returns true.
        /// </summary>
        protected override bool ApplyFilterOverride()
        {
            T min, max;
            string minError, maxError;

            ValidateAndParseValues(out min, out max, out minError, out maxError);

            // ValidateAndParseValues already copies min into max in this mode, so a single value v
            // is applied as v..v.
            T localMax = OnlyMinValue ? min : max;

            if (Equals(localMax, AppliedMaxValue) && Equals(min, AppliedMinValue))
                return false;

            AppliedMinValue = min;
            AppliedMaxValue = localMax;

            return true;
        }

        protected override void OnFilterCanBeApplied(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            base.OnFilterCanBeApplied(sender, e);

            T min, max;
            string minError, maxError;

            ValidateAndParseValues(out min, out max, out minError, out maxError);

            e.CanExecute = CanApplyFilter(minError, maxError);
        }

        protected override void OnOpened(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Both flags are taken from the applied values before the restores change any raw
            // value.
            var hasMin = !IsEmptyValue(AppliedMinValue);
            var min_max = Equals(AppliedMinValue, AppliedMaxValue);
            OnlyMinValue = false;

            RestoreMinValue();
            RestoreMaxValue();

            // Assigned after both restores, so OnMinValueChanged, which clears the flag when the
            // restored min is empty, cannot override it. For example, applied 3..3 gives true, and
            // applied null..null gives false because hasMin is false.
            OnlyMinValue = hasMin && min_max;
        }

        private static void OnMinValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = d as RangeFilterView<T>;
            if (view == null)
                return;

            // Emptying the min drops single-value mode, so the max becomes editable and is
            // validated again.
            if (view.IsEmptyValue(view.MinValue))
            {
                view.OnlyMinValue = false;
            }
        }

        /// <summary>
        /// The base treats no raw value as empty; overrides define what empty input looks like.
        /// </summary>
        protected virtual bool IsEmptyValue(object value)
        {
            return false;
        }
        
        /// <summary>
        /// A null raw value parses to default(T) and succeeds, so an absent bound is valid.
        /// Otherwise the TypeDescriptor converter for T is used, and an unsupported source type, a
        /// conversion exception or a null result all count as failure.
        /// </summary>
        protected virtual bool TryParse(object rawValue, out T value)
        {
            value = default(T);

            if(rawValue == null)
                return true;
         
            var converter = TypeDescriptor.GetConverter(typeof(T));
            
            if (!converter.CanConvertFrom(rawValue.GetType()))
                return false;

            try
            {
                var converted = converter.ConvertFrom(rawValue);
                if(converted == null)
                    return false;
                value = (T) converted;
            }
            catch
            {
                return false;
            }

            return true;
        }
    
        protected virtual void RestoreMinValue()
        {
            // An applied value equal to default(T) restores as null; any other value restores as
            // its ToString text.
            MinValue = !Equals(AppliedMinValue, default(T)) ? AppliedMinValue.ToString() : null;
        }
        
        protected virtual void RestoreMaxValue()
        {
            MaxValue = !Equals(AppliedMaxValue, default(T)) ? AppliedMaxValue.ToString() : null;     
        }

        /// <summary>
        /// The two flags mark a parse or ordering error. An error blocks apply unless its raw value
        /// is empty, and at least one bound must be non-empty. For example, min "abc" disables
        /// apply, min empty with max "10" enables it, and both empty disables it.
        /// </summary>
        private bool CanApplyFilter(string minError, string maxError)
        {
            var canApplyFilterMin = !string.IsNullOrEmpty(minError);
            var canApplyFilterMax = !string.IsNullOrEmpty(maxError);

            if (canApplyFilterMin && IsEmptyValue(MinValue))
                canApplyFilterMin = false;

            if (canApplyFilterMax && IsEmptyValue(MaxValue))
                canApplyFilterMax = false;
            
            var bothMinAndMaxEmpty = IsEmptyValue(MinValue) && IsEmptyValue(MaxValue);

           
            var canApplyFilter = !canApplyFilterMin && !canApplyFilterMax && !bothMinAndMaxEmpty;
            return canApplyFilter;
        }

        /// <summary>
        /// A parse failure yields "Invalid value", and the ordering check runs only when both
        /// values parsed. For example, min "8" with max "3" sets messages on both sides.
        /// </summary>
        private void ValidateAndParseValues(out T min, out T max, out string minError, out string maxError)
        {
            minError = null;
            if (!TryParse(MinValue, out min))
            {
                minError = "Invalid value";
            }

            maxError = null;

            if (!OnlyMinValue)
            {
                if (!TryParse(MaxValue, out max))
                {
                    maxError = "Invalid value";
                }
            }
            else
            {
                // Max is not parsed in this mode; copying min makes Compare return 0, so no
                // ordering error is possible.
                max = min;
            }


            if (!string.IsNullOrEmpty(minError) || !string.IsNullOrEmpty(maxError))
                return;

            if (Compare(min, max) > 0)
            {
                minError = "Minimum value should be less then maximum value";
                maxError = "Maximum value should be grater then minimum value";
            }
        }
    }
}
