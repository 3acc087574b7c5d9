/*
 * Defines a window that can host the drag overlay. It exposes its root visual, title and drop
 * areas, and shows, hides or destroys its overlay window using native owner and target handles.
 */
#nullable enable
using System.Collections.Generic;
using System.Windows.Media;
using GarlaTro.UI.Contracts.Windows;

namespace Xceed.Wpf.AvalonDock.Controls
{
    internal interface IOverlayWindowHostWindow : IWindowInteropPart
    {
        Visual RootVisual { get; }

        string Title { get; }

        IEnumerable<IDropArea> GetDropAreas();

        IOverlayWindow ShowOverlayWindow(nint ownerHandle, nint targetHandle);

        void HideOverlayWindow();

        void DestroyOverlayWindow();
    }
}
