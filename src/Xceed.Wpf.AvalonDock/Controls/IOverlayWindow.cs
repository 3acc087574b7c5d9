/*
 * Abstracts the overlay window shown over a host while something is dragged. It exposes position,
 * size, transparency and background. It shows or hides drop targets for an area and a preview for
 * a single target, and lists its current targets. It can be placed above an owner window given by
 * native handle, and it can be hidden or closed.
 */
#nullable enable
using System.Collections.Generic;
using System.Windows.Media;

namespace Xceed.Wpf.AvalonDock.Controls
{
    internal interface IOverlayWindow
    {
        nint Handle { get; }

        double Left { get; set; }

        double Top { get; set; }

        double Width { get; set; }

        double Height { get; set; }

        IOverlayWindowHostWindow Host { get; }

        bool AllowsTransparency { get; set; }

        Brush Background { get; set; }

        void ShowDropTargetsForArea(IDropArea area);

        void ShowDropPreview(IDropTarget target);

        void HideDropTargetsForArea(IDropArea area);

        void HideDropPreview();

        IEnumerable<IDropTarget> GetTargets();

        void Hide();

        void Close();

        void ShowOnTop(nint ownerHandle);

        bool IsTopmost { get; set; }
    }
}
