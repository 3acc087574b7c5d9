/*
 * Turns an IViewPart tree into a MenuViewPart tree, one node for each view part, and picks each
 * node's model from its component's type.
 */
using System.Linq;
using GarlaTro.Magneto.UI.Menu.Components;
using GarlaTro.Magneto.UI.Menu.Models;
using GarlaTro.UI.Contracts.Constants;
using GarlaTro.UI.Modularity.ViewParts;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Core.Modularity;

namespace GarlaTro.Magneto.UI.Menu.MenuViewPart
{
    /// <summary>
    /// Represents class to build adapter for ViewPart for menu elements
    /// </summary>
    internal sealed class MenuViewPartAdapterBuilder
    {
        /// <summary>
        /// Represents method for adapt ViewPart
        /// </summary>
        public IMenuViewPart Adapt(IViewPart item)
        {
            // Children are adapted first through recursion, so each parent is built with its
            // finished child array in the same order as the source items.
            return new MenuViewPart(item, GetModel(item.Component), item.Items.Select(Adapt).ToArray());
        }

        /// <summary>
        /// Represents method for get elements model of menu
        /// </summary>
        private IBaseMenuItemModel GetModel(IUiComponent component)
        {
            // Command components are checked before region components, so a component that is both
            // becomes a command item.
            if (component is IMagnetoMenuCommandComponent)
            {
                return new CommandMenuItemModel((IMagnetoMenuCommandComponent)component);
            }

            if (component is IMagnetoMenuRegionComponent)
            {
                // A region with an empty RegionKey always becomes a submenu, whatever its style or
                // title.
                if (((IMagnetoMenuRegionComponent)component).RegionKey == UiKey.Empty)
                {
                    return new SubMenuItemModel((IMagnetoMenuRegionComponent)component);
                }

                // For example, a region with a non-empty key and a null or empty title becomes a
                // separator even if its style is not Separator.
                if (((IMagnetoMenuRegionComponent)component).Style == RegionStyle.Separator ||
                    string.IsNullOrEmpty(((IMagnetoMenuRegionComponent)component).Title))
                {
                    return new SeparatorMenuItemModel((IMagnetoMenuRegionComponent)component);
                }

                return new SubMenuItemModel((IMagnetoMenuRegionComponent)component);
            }

            // Any other component type stops the whole adaptation, including that of the parent
            // nodes.
            throw new System.NotSupportedException(string.Format("Component of type {0} is not supported", component.GetType()));
        }
    }
}
