/*
 * Copies range bounds between a RangeFilter, which holds them as boxed objects, and a
 * RangeFilterLayout<TValue>. GetLayout converts each boxed bound to TValue. SetLayout boxes the
 * bounds back. Null means no bound in both directions.
 */
using System;
using System.Windows;
using BrariVan.Common;
using BrariVan.Controls.GridBox;

namespace BrariVan.Controls.Serialization.GridBox {
    internal class RangeFilterMediator<TValue> : IControlLayoutMediator
        where TValue : struct {
        public void GetLayout(DependencyObject instance, ISerializableLayout layout) {
            Guard.ArgumentIsNotNull(instance, "instance");
            Guard.ArgumentIsNotNull(layout, "layout");

            var rangeFilter = (BrariVan.Controls.GridBox.RangeFilter)instance;
            var rangeFilterLayout = (RangeFilterLayout<TValue>)layout;
            rangeFilterLayout.Reset();

            rangeFilterLayout.MinValue = UnboxNullableValue(rangeFilter.MinValue);
            rangeFilterLayout.MaxValue = UnboxNullableValue(rangeFilter.MaxValue);
        }

        public void SetLayout(ISerializableLayout layout, DependencyObject instance) {
            Guard.ArgumentIsNotNull(instance, "instance");
            Guard.ArgumentIsNotNull(layout, "layout");

            var rangeFilter = (BrariVan.Controls.GridBox.RangeFilter)instance;
            var rangeFilterLayout = (RangeFilterLayout<TValue>)layout;
            
            rangeFilter.MinValue = BoxNullableValue(rangeFilterLayout.MinValue);
            rangeFilter.MaxValue = BoxNullableValue(rangeFilterLayout.MaxValue);
        }

        /// <summary>
        /// A null bound becomes an empty nullable.
        /// </summary>
        private TValue? UnboxNullableValue(object boxedValueOrNull) {
            if (boxedValueOrNull == null) {
                return new TValue?();
            }
            
            // Convert.ChangeType lets the stored type differ from TValue: a boxed int 5 with
            // TValue decimal becomes 5m. A value already of type TValue passes through, and one
            // that cannot be converted throws.
            return (TValue)Convert.ChangeType(boxedValueOrNull, typeof(TValue));
        }

        /// <summary>
        /// A missing bound becomes null, and a present one is returned boxed as TValue.
        /// </summary>
        private object BoxNullableValue(TValue? nullableValue) {
            if (!nullableValue.HasValue) {
                return null;
            }
            
            return nullableValue.Value;
        }
    }
}
