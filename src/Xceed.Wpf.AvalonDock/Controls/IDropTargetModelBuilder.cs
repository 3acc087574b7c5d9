/*
 * Builds the drop target models for one drop area in a host window.
 */
namespace Xceed.Wpf.AvalonDock.Controls
{
    internal interface IDropTargetModelBuilder
    {
        IDropTargetModelContainer Build(IDropArea dropArea, IOverlayWindowHostWindow host);
    }
}
