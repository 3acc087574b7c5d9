/*
 * Picks the WPF style for each menu item by its runtime type and, for separators, by whether it is
 * a header. Each branch names a resource key, and GetStyle resolves that key from the container
 * element's resources, so the styles must be reachable from where the item is shown. The keys
 * default to MagnetoMenuConstants values and have public setters, so markup can point them
 * elsewhere. An unknown item, a container that is not a FrameworkElement and a missing style all
 * throw InvalidOperationException.
 */
#region Using Directives
  using System;
  using System.Windows;
  using System.Windows.Controls;
  using GarlaTro.UI.Contracts.Menuitem;
#endregion

namespace GarlaTro.Magneto.UI.Menu.Views
{
    internal sealed class MagnetoMenuItemStyleSelector : StyleSelector
    {
        public MagnetoMenuItemStyleSelector()
        {
            this.MenuCommandStyleKey = MagnetoMenuConstants.MenuCommandStyleKey;
            this.MenuRegionStyleKey = MagnetoMenuConstants.MenuRegionStyleKey;
            this.MenuRegionSeparatorStyleKey = MagnetoMenuConstants.MenuRegionSeparatorStyleKey;
            this.MenuRegionSeparatorHeaderStyleKey = MagnetoMenuConstants.MenuRegionSeparatorHeaderStyleKey;
            this.MenuMagnetoWindowStyleKey = MagnetoMenuConstants.MenuMagnetoWindowStyleKey;
            this.MenuMagnetoLayoutStyleKey = MagnetoMenuConstants.MenuMagnetoLayoutStyleKey;
            this.MenuItemStyleKey = MagnetoMenuConstants.MenuItemStyleKey;
        }

        public object MenuItemStyleKey { get; set; }

        public object MenuCommandStyleKey { get; set; }

        public object MenuRegionStyleKey { get; set; }

        public object MenuRegionSeparatorStyleKey { get; set; }

        public object MenuRegionSeparatorHeaderStyleKey { get; set; }

        public object MenuMagnetoWindowStyleKey { get; set; }

        public object MenuMagnetoLayoutStyleKey { get; set; }

        public override Style SelectStyle(Object item, DependencyObject container)
        {
            // This is an exact type comparison, so a class derived from MenuItem does not match
            // here and falls through to the later checks.
            if ((item != null) && (item.GetType() == typeof(MenuItem)))
            {
                return GetStyle(container, this.MenuItemStyleKey);
            }

            // Order matters: an item implementing several of these interfaces gets the style of
            // the first match, checked as region, then window, layout and command.
            if (item is IMagnetoMenuRegionViewModel)
            {
                return GetStyle(container, this.MenuRegionStyleKey);
            }

            if (item is IMagnetoMenuWindowViewModel)
            {
                return GetStyle(container, this.MenuMagnetoWindowStyleKey);
            }

            if (item is IMagnetoMenuLayoutViewModel)
            {
                return GetStyle(container, this.MenuMagnetoLayoutStyleKey);
            }

            if (item is IMagnetoMenuCommandViewModel)
            {
                return GetStyle(container, this.MenuCommandStyleKey);
            }
            // A separator with IsHeader true gets the header style, otherwise the plain separator
            // style. A null item reaches the throw below.
            var separatorItem = item as IMagnetoMenuSeparatorViewModel;
            if ((separatorItem != null) && separatorItem.IsHeader)
            {
                return GetStyle(container, this.MenuRegionSeparatorHeaderStyleKey);
            }

            if ((separatorItem != null) && !separatorItem.IsHeader)
            {
                return GetStyle(container, this.MenuRegionSeparatorStyleKey);
            }

            throw new InvalidOperationException(string.Format("Can not select {0} style for item {1}", container, item));
        }

        private static Style GetStyle(DependencyObject container, object styleKey)
        {
            var element = container as FrameworkElement;

            if (!(container is FrameworkElement))
            {
                throw new InvalidOperationException(string.Format("Can not select style because {0} is not FrameworkElement.", container));
            }

            // TryFindResource searches from the element upward through its resources and then the
            // application's, returning null rather than throwing when the key is absent.
            var style = element.TryFindResource(styleKey) as Style;

            if (style == null)
            {
                throw new InvalidOperationException(string.Format("Can not select style because there is no Style with resource key {0}.", styleKey));
            }

            return style;
        }
    }
}
