/*
 * Produces, for one pane, the full set of drop target models shown during a drag. These are four
 * side-docking targets, a center target, one target per existing tab, and one target after the
 * last tab. Side targets are omitted when docking is disabled.
 */
using System.Collections.Generic;
using System.Linq;
using Xceed.Wpf.AvalonDock.Layout;

namespace Xceed.Wpf.AvalonDock.Controls
{
    internal class DropTargetModelBuilder : IDropTargetModelBuilder
    {
		private readonly bool _disableDocking;

		public DropTargetModelBuilder(bool disableDocking)
        {
			_disableDocking = disableDocking;
		}

        public IDropTargetModelContainer Build(IDropArea dropArea, IOverlayWindowHostWindow host)
        {
            var parentPaneModel = dropArea.AnchorablePane;
            // Center uses the side constructor, so its tab index is -1 and it appends.
            // AfterExistingTabs passes Children.Count, which also inserts at the end.
            var container = new DropTargetModelContainer
            {
				Docking = (_disableDocking == false)
					? new[]
					{
   						new DropTargetModel(dropArea, DropTargetType.AnchorablePaneDockLeft, host),
						new DropTargetModel(dropArea, DropTargetType.AnchorablePaneDockTop, host),
						new DropTargetModel(dropArea, DropTargetType.AnchorablePaneDockRight, host),
						new DropTargetModel(dropArea, DropTargetType.AnchorablePaneDockBottom, host),
					}
					: Enumerable.Empty<IDropTargetModel>()
					,

				Center = new DropTargetModel(dropArea, DropTargetType.AnchorablePaneDockInside, host),
                BeforeExistingTabs = dropArea.AnchorablePaneControl.Items.Cast<LayoutAnchorable>().Select(la =>
                {
                    // Each tab target inserts before that tab. Cast throws if an item is not a
                    // LayoutAnchorable, and ToArray captures the indexes at build time.
                    int tabIndex = parentPaneModel.Children.IndexOf(la);
                    var dt = new DropTargetModel(dropArea, tabIndex, host);
                    return new KeyValuePair<LayoutAnchorable, IDropTargetModel>(la, dt);
                }).ToArray(),

                AfterExistingTabs = new DropTargetModel(dropArea, parentPaneModel.Children.Count, host)
			};

			return container;
        }

        /// <summary>
        /// Plain property bag returned to callers through the container interface.
        /// </summary>
        private class DropTargetModelContainer : IDropTargetModelContainer
        {
            public IDropTargetModel Center { get; set; }
            public IEnumerable<KeyValuePair<LayoutAnchorable, IDropTargetModel>> BeforeExistingTabs { get; set; }
            public IDropTargetModel AfterExistingTabs { get; set; }
            public IEnumerable<IDropTargetModel> Docking { get; set; }
        }
    }
}
