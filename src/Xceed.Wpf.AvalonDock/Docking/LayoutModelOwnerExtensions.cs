/*
 * Gives every floating-window element in a docking root's layout tree the same floating size.
 */
using System.Linq;
using System.Windows;
using BrariVan.Common;
using Xceed.Wpf.AvalonDock.Layout;
using Guard = BrariVan.Common.Guard;

namespace Xceed.Wpf.AvalonDock.Docking
{
    internal static class LayoutModelOwnerExtensions
    {
        /// <summary>
        /// Only the rectangle's Width and Height are used, and X and Y are ignored. A null model is
        /// rejected by Guard, and a tree without floating elements is left unchanged.
        /// </summary>
        public static void UpdatePositionAndSizeOfPanes(this IDockingAreaRootLayoutElement layoutModel, Rect rectInLogicalUnits)
        {
            Guard.ArgumentIsNotNull(layoutModel, "layoutModel");

            foreach (var frame in layoutModel.Descendents().OfType<ILayoutElementForFloatingWindow>())
            {
                frame.FloatingWidth = rectInLogicalUnits.Width;
                frame.FloatingHeight = rectInLogicalUnits.Height;
            }
        }
    }
}
