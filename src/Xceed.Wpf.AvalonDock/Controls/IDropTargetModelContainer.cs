/*
 * Groups the drop target models built for one area. These are a center target, targets before
 * existing tabs keyed by the anchorable they precede, a target after the tabs, and the docking
 * targets.
 */
using System.Collections.Generic;
using Xceed.Wpf.AvalonDock.Layout;

namespace Xceed.Wpf.AvalonDock.Controls
{
    internal interface IDropTargetModelContainer
    {
        IDropTargetModel Center { get; }

        IEnumerable<KeyValuePair<LayoutAnchorable, IDropTargetModel>> BeforeExistingTabs { get; }

        IDropTargetModel AfterExistingTabs { get; }

        IEnumerable<IDropTargetModel> Docking { get; }
    }
}
