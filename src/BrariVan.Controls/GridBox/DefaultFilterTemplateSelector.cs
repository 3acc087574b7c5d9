/*
 * Chooses the DataTemplate that edits a filter by looking up a resource key based on the filter's
 * type. A RangeFilter over UtcTime gets the UTC time range template, and any other RangeFilter
 * gets the integer range template. CheckedListBoxFilter and ContainsFilter get their own
 * templates, and anything else falls back to the base selector.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace BrariVan.Controls.GridBox
{
    internal class DefaultFilterTemplateSelector : DataTemplateSelector
    {
        public static readonly ComponentResourceKey IntRangeFilterDataTemplateKey =
            new ComponentResourceKey(typeof(DefaultFilterTemplateSelector), "IntRangeFilterDataTemplate");

        public static readonly ComponentResourceKey UtcTimeRangeFilterDataTemplateKey =
            new ComponentResourceKey(typeof(DefaultFilterTemplateSelector), "UtcTimeRangeFilterDataTemplate");

        public static readonly ComponentResourceKey CheckedListBoxFilterDataTemplateKey =
            new ComponentResourceKey(typeof(DefaultFilterTemplateSelector), "CheckedListBoxFilterDataTemplate");

        public static readonly ComponentResourceKey ContainsFilterDataTemplateKey =
            new ComponentResourceKey(typeof(DefaultFilterTemplateSelector), "ContainsFilterDataTemplate");

        /// <summary>
        /// The selector keeps no per-use state, so one shared instance can serve every filter.
        /// </summary>
        internal static readonly DefaultFilterTemplateSelector Shared = new DefaultFilterTemplateSelector();

        /// <summary>
        /// The container must be a FrameworkElement. FindResource searches upward from it and
        /// throws when the key is not found.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Range filters are checked first, and their template depends on the value type they
            // hold.
            var filter = item as RangeFilter;
            if (filter != null)
            {
                if (filter.Type == typeof(UtcTime))
                {
                    return (DataTemplate)((FrameworkElement)container).FindResource(UtcTimeRangeFilterDataTemplateKey);
                }

                return (DataTemplate)((FrameworkElement)container).FindResource(IntRangeFilterDataTemplateKey);
            }

            if (item is CheckedListBoxFilter)
            {
                return (DataTemplate)((FrameworkElement)container).FindResource(CheckedListBoxFilterDataTemplateKey);
            }

            if (item is ContainsFilter)
            {
                return (DataTemplate)((FrameworkElement)container).FindResource(ContainsFilterDataTemplateKey);
            }

            return base.SelectTemplate(item, container);
        }
    }
}
