// Stand-in for the docking library's docking beside a pane (used by
// src/Xceed.Wpf.AvalonDock): puts a pane group before or after a pane, in the pane's own group when
// that group already runs the wanted way, else in a new group of that orientation that takes the
// pane's place. A floating window's root group stays with its window: its panes move instead.
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.AvalonDock.Layout
{
    internal static class LayoutAnchorablePaneEx
    {
        public static void InsertRelativeToPane(this LayoutAnchorablePane pane, LayoutAnchorablePaneGroup toInsert, Orientation orientation, bool insertBefore)
        {
            var parentGroup = (LayoutAnchorablePaneGroup)pane.Parent;

            ILayoutPane inserted = toInsert;
            if (toInsert.Parent is LayoutAnchorableFloatingWindow)
            {
                var moved = new LayoutAnchorablePaneGroup
                {
                    Orientation = toInsert.Orientation,
                    DockableId = toInsert.DockableId,
                };
                foreach (var child in toInsert.Children.ToList())
                    moved.Children.Add(child);
                inserted = moved;
            }

            if (parentGroup.Children.Count == 1)
                parentGroup.Orientation = orientation;

            if (parentGroup.Orientation == orientation)
            {
                var index = parentGroup.Children.IndexOf(pane);
                parentGroup.Children.Insert(insertBefore ? index : index + 1, inserted);
                return;
            }

            var newGroup = new LayoutAnchorablePaneGroup
            {
                Orientation = orientation,
                DockWidth = pane.DockWidth,
                DockHeight = pane.DockHeight,
            };
            var paneIndex = parentGroup.Children.IndexOf(pane);
            parentGroup.Children.Insert(paneIndex, newGroup);
            pane.DockWidth = new GridLength(1.0, GridUnitType.Star);
            pane.DockHeight = new GridLength(1.0, GridUnitType.Star);
            newGroup.Children.Add(pane);
            newGroup.Children.Insert(insertBefore ? 0 : 1, inserted);
        }
    }
}
