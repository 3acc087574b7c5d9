/*
 * Converts version 1 docking area state to version 2: the old layout is applied to a fresh pane
 * group through the serializer and read back in the version 2 form, while the component keys are
 * carried over unchanged.
 */
using Xceed.Wpf.AvalonDock.Layout;
using BrariVan.Common;
using Xceed.Wpf.AvalonDock.Docking.Contracts;

namespace Xceed.Wpf.AvalonDock.Docking
{
    internal sealed class DockingAreaStateVersionConverter : IDockingAreaStateVersionConverter
    {
        private readonly IDockingManagerWindowContentLayoutSerializer _serializer;

        public DockingAreaStateVersionConverter(IDockingManagerWindowContentLayoutSerializer serializer)
        {
            Guard.ArgumentIsNotNull(serializer, nameof(serializer));
            _serializer = serializer;
        }

        public DockingAreaStateV2 Convert(DockingAreaStateV1 old)
        {
            // The pane group is only an intermediate target for the conversion and is not kept
            // after this method returns.
            var layout = new LayoutAnchorablePaneGroup();
            _serializer.ApplyState(layout, old.WindowDockingAreaLayout);

            return new DockingAreaStateV2(_serializer.GetStateV2(layout), old.SerializeComponentKeys);
        }
    }
}
