/*
 * Carries out a drop of a dragged pane group onto a pane. Depending on the target type, it either
 * inserts the group's anchorables as tabs or docks the group beside the pane. The side constructor
 * leaves the tab index at -1, while the tab constructor forces the inside type. Afterwards it
 * reactivates the anchorable that was active, or otherwise selected, in the dragged group.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using BrariVan.Common;
using Xceed.Wpf.AvalonDock.Layout;

namespace Xceed.Wpf.AvalonDock.Controls
{
    internal class DropTargetModel : DependencyObject, IDropTargetModel
    {
        private readonly DropTargetType _type;
        private readonly IDropArea _dropArea;
        /// <summary>
        /// -1 means no specific tab, so inside drops append after the existing tabs.
        /// </summary>
        private readonly int _tabIndex = -1;
        private readonly IOverlayWindowHostWindow _host;

        public DropTargetModel(IDropArea dropArea, DropTargetType type, IOverlayWindowHostWindow host)
        {
            _dropArea = dropArea;
            _type = type;
            _host = host;
		}

        public DropTargetModel(IDropArea dropArea, int tabIndex, IOverlayWindowHostWindow host)
        {
            // Tab targets must name a real position, so negative indexes are refused here.
            Guard.ArgumentSatisfies(tabIndex >= 0, nameof(tabIndex), (string)null);

            _dropArea = dropArea;
            _type = DropTargetType.AnchorablePaneDockInside;
            _tabIndex = tabIndex;
            _host = host;
        }

        public void Drop(LayoutAnchorablePaneGroup panesToDrop)
        {
            var paneModel = _dropArea.AnchorablePane;

            // Prefers the active anchorable. Otherwise it takes the first selected one, and First
            // throws InvalidOperationException if the group has none selected.
            var anchorableActive =
                panesToDrop.Descendents().OfType<LayoutAnchorable>().FirstOrDefault(x => x.IsActive) ??
                panesToDrop.Descendents().OfType<LayoutAnchorable>().First(x => x.IsSelected);

            switch (_type)
            {
                case DropTargetType.AnchorablePaneDockInside:
                    // For example, with 3 existing tabs and tab index 1, two dropped anchorables
                    // land at 1 and 2, and the old tabs at 1 and 2 shift to 3 and 4. With -1 they
                    // land at 3 and 4.
                    int targetIndex = (_tabIndex == -1) ? paneModel.Children.Count : _tabIndex;

                    // The descendants are copied to an array first so the loop does not enumerate
                    // the dropped group while the inserts run. Incrementing the index keeps the
                    // dropped anchorables in their original order.
                    foreach (LayoutAnchorable a in panesToDrop.Descendents().OfType<LayoutAnchorable>().ToArray())
                    {
                        paneModel.Children.Insert(targetIndex, a);
                        targetIndex++;
                    }
                    break;
                case DropTargetType.AnchorablePaneDockTop:
                    paneModel.InsertRelativeToPane(panesToDrop, System.Windows.Controls.Orientation.Vertical, insertBefore: true);
                    break;
                case DropTargetType.AnchorablePaneDockBottom:
                    paneModel.InsertRelativeToPane(panesToDrop, System.Windows.Controls.Orientation.Vertical, insertBefore: false);
                    break;
                case DropTargetType.AnchorablePaneDockLeft:
                    paneModel.InsertRelativeToPane(panesToDrop, System.Windows.Controls.Orientation.Horizontal, insertBefore: true);
                    break;
                case DropTargetType.AnchorablePaneDockRight:
                    paneModel.InsertRelativeToPane(panesToDrop, System.Windows.Controls.Orientation.Horizontal, insertBefore: false);
                    break;
                default:
                    throw new NotSupportedException();
            }

            anchorableActive.IsActive = true;

            // Queued at Background priority, so the toggle runs after pending higher-priority
            // dispatcher work, and setting false then true raises the activation again.
            Dispatcher.BeginInvoke(
                DispatcherPriority.Background,
                new Action(() => {
                    anchorableActive.IsActive = false;
                    anchorableActive.IsActive = true;
                }));
        }

        public IDropArea DropArea => _dropArea;

        public DropTargetType Type => _type;

        public int TabIndex => _tabIndex;

        public IOverlayWindowHostWindow Host => _host;
    }
}
