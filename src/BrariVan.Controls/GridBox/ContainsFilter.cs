/*
 * A grid filter that passes a row when the string form of its bound value contains the filter
 * text, ignoring case. A null or empty Filter passes every row, and IsEmpty and the watermark are
 * refreshed whenever Filter changes.
 */
using System.Windows;

namespace BrariVan.Controls.GridBox
{
    public class ContainsFilter : BindableFilter
    {
        public string Filter
        {
            get { return (string)GetValue(FilterProperty); }
            set { SetValue(FilterProperty, value); }
        }

        public override bool Match(object row)
        {
            if (IsEmpty)
            {
                return true;
            }

            var value = this.ComputeBindingValue(row);
            // Both sides are upper-cased with the current culture. For example, Filter "ab" and
            // value "xAbc" compare "XABC" with "AB" and match. A null value never matches.
            return value != null && value.ToString().ToUpper().Contains(Filter.ToUpper());
        }

        public override void Clear()
        {
            Filter = string.Empty;
        }

        public override string ToString()
        {
            return IsEmpty ? string.Empty : Filter;
        }

        public static readonly DependencyProperty FilterProperty =
            DependencyProperty.Register(nameof(Filter), typeof(string), typeof(ContainsFilter), new PropertyMetadata(string.Empty, OnFilterChange));

        protected override void OnFilterChanged()
        {
            // IsEmpty is set first because ToString reads it for the watermark.
            IsEmpty = string.IsNullOrEmpty(Filter);
            WatermarkText = ToString();
            base.OnFilterChanged();
        }

        private static void OnFilterChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ContainsFilter)d).OnFilterChanged();
        }
    }
}
