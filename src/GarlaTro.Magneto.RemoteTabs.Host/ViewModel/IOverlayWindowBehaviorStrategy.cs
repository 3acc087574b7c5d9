/*
 * Strategy for an overlay window. Prepare sets it up once, and HandleParentRectangleChanged
 * repositions it when the parent rectangle changes.
 */
using System.Windows;
using GarlaTro.Magneto.RemoteTabs.Host.View;

namespace GarlaTro.Magneto.RemoteTabs.Host.ViewModel
{
    public interface IOverlayWindowBehaviorStrategy
    {
        void Prepare(IHwndOverlayWindow hwndOverlayWindow);
        void HandleParentRectangleChanged(IHwndOverlayWindow hwndOverlayWindow, Rect parentRectangle);
    }
}
