/*
 * Receives the status color of the selected tab through a set-only property.
 */
using GarlaTro.UI.Contracts.Modularity.Controllers.TabStatusColor;

namespace Xceed.Wpf.AvalonDock.Layout
{
    internal interface ISelectedTabStatusColorConsumer
    {
        TabStatusColor SelectedTabStatusColor { set; }
    }
}
