/*
 * Ties each kind of grid column filter to a string alias, a factory for an empty serializable
 * layout, and a mediator that copies state between a live filter and such a layout. A fixed static
 * table holds one descriptor per alias. A descriptor is looked up by alias when reading saved
 * data, and by the filter's runtime type when capturing it. A caller then takes FilterAlias to tag
 * the data, calls CreateLayout for a fresh layout, and calls CopyLayout in the needed direction.
 * Descriptors and their mediators are shared by every caller.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using BrariVan.Common;
using BrariVan.Controls.GridBox;
using BrariVan.Controls.Serialization.Protocols;

namespace BrariVan.Controls.Serialization.GridBox {
    internal sealed class FilterDescriptor {
        /// <summary>
        /// The literal keys equal the alias constants below, so lookups by constant find them. Both
        /// range entries use the same generic layout and mediator, differing only in value type and
        /// in the struct name passed to the layout. The custom entry's mediator gets factories that
        /// wrap text writers and readers in the XML protocol writer and reader.
        /// </summary>
        private static readonly Dictionary<string, FilterDescriptor> Filters = new Dictionary<string, FilterDescriptor>() {
                {
                    "IntRangeFilter", new FilterDescriptor(IntRangeFilterAlias,
                        () => new RangeFilterLayout<decimal>(IntRangeFilterAlias),
                        new RangeFilterMediator<decimal>())
                }, {
                    "UtcTimeRangeFilter", new FilterDescriptor(UtcTimeRangeFilterAlias,
                        () => new RangeFilterLayout<UtcTime>(UtcTimeRangeFilterAlias),
                        new RangeFilterMediator<UtcTime>())
                }, {
                    "ContainsFilter", new FilterDescriptor(ContainsFilterAlias,
                        () => new ContainsFilterLayout(), new ContainsFilterMediator())
                }, {
                    "CheckedListBoxFilter", new FilterDescriptor(CheckedListBoxFilterAlias,
                        () => new CheckedListBoxFilterLayout(), new CheckedListBoxFilterMediator())
                }, {
                    CustomFilterAlias, new FilterDescriptor(CustomFilterAlias, () => new CustomFilterLayout(),
                        new CustomFilterMediator(new DelegateFactory<System.IO.TextWriter, IProtocolWriter>(writer => new Controls.Serialization.Protocols.XmlProtocolWriter(writer)),
                        new DelegateFactory<System.IO.TextReader, IProtocolReader>(reader => new Controls.Serialization.Protocols.XmlProtocolReader(reader))))
                },
            };


        /// <summary>
        /// Invoked on every CreateLayout call, so each caller gets its own layout object rather
        /// than a shared one.
        /// </summary>
        private readonly Func<ISerializableLayout> _layoutCreator;
        private readonly IControlLayoutMediator _mediator;

        private FilterDescriptor(string filterAlias, Func<ISerializableLayout> layoutCreator,
            IControlLayoutMediator mediator) {
            Guard.ArgumentIsNotEmpty(filterAlias, "filterAlias");
            Guard.ArgumentIsNotNull(layoutCreator, "layoutCreator");
            Guard.ArgumentIsNotNull(mediator, "mediator");

            FilterAlias = filterAlias;
            _layoutCreator = layoutCreator;
            _mediator = mediator;
        }

        public string FilterAlias {
            get;
            private set;
        }

        /// <summary>
        /// Rejects an empty alias through Guard, and throws LayoutSerializationException for any
        /// alias that is not in the table.
        /// </summary>
        public static FilterDescriptor SelectFilterDescriptor(string alias) {
            Guard.ArgumentIsNotEmpty(alias, "alias");

            FilterDescriptor filterDescriptor;
            if (Filters.TryGetValue(alias, out filterDescriptor)) {
                return filterDescriptor;
            }

            throw new LayoutSerializationException(string.Format("Unknown filter alias {0}.", alias));
        }

        /// <summary>
        /// Range filters are split by value type: UtcTime maps to the UtcTime alias, and every
        /// other type maps to the int alias, whose layout holds decimal. Then come checked-list and
        /// contains filters. Anything else falls to the custom alias, which is in the table, so
        /// this overload never hits the unknown-alias exception.
        /// </summary>
        public static FilterDescriptor SelectFilterDescriptor(IFilter filter) {
            Guard.ArgumentIsNotNull(filter, "filter");

            var fv = filter as RangeFilter;
            if (fv != null) {
                return fv.Type == typeof (UtcTime)
                    ? SelectFilterDescriptor(UtcTimeRangeFilterAlias)
                    : SelectFilterDescriptor(IntRangeFilterAlias);
            }

            if (filter is CheckedListBoxFilter) {
                return SelectFilterDescriptor(CheckedListBoxFilterAlias);
            }

            if (filter is ContainsFilter) {
                return SelectFilterDescriptor(ContainsFilterAlias);
            }

            return SelectFilterDescriptor(CustomFilterAlias);
        }

        public ISerializableLayout CreateLayout() {
            return _layoutCreator();
        }

        /// <summary>
        /// This overload applies saved layout state to a filter. The one below, with its arguments
        /// in the opposite order, captures a filter's state into a layout.
        /// </summary>
        public void CopyLayout(ISerializableLayout layout, DependencyObject targetFilter) {
            Guard.ArgumentIsNotNull(targetFilter, "targetFilter");
            Guard.ArgumentIsNotNull(layout, "layout");

            _mediator.SetLayout(layout, targetFilter);
        }

        public void CopyLayout(DependencyObject filter, ISerializableLayout targetLayout) {
            Guard.ArgumentIsNotNull(filter, "filter");
            Guard.ArgumentIsNotNull(targetLayout, "targetLayout");

            _mediator.GetLayout(filter, targetLayout);
        }

        /// <summary>
        /// These strings are written into saved layouts and matched on read. Saved data that
        /// carries a different value fails lookup.
        /// </summary>
        public const string IntRangeFilterAlias = "IntRangeFilter";
        public const string UtcTimeRangeFilterAlias = "UtcTimeRangeFilter";
        public const string ContainsFilterAlias = "ContainsFilter";
        public const string CheckedListBoxFilterAlias = "CheckedListBoxFilter";
        public const string CustomFilterAlias = "CustomFilter";
    }
}
