/*
 * Hides an overlay window and keeps its bounds matched to a parent rectangle. Prepare styles it
 * once; HandleParentRectangleChanged then receives each new parent rectangle and resizes the
 * overlay through the injected IWindowsApi only when needed.
 */
using System.Windows;
using System.Windows.Forms;
using GarlaTro.Magneto.RemoteTabs.Host.View;
using GarlaTro.UI.Drawing;
using GarlaTro.UI.WinAPI;
using PointExtensions = GarlaTro.UI.Drawing.PointExtensions;

namespace GarlaTro.Magneto.RemoteTabs.Host.ViewModel
{
    public class DwmOverlayWindowBehaviorStrategy : IOverlayWindowBehaviorStrategy
    {
        private readonly IWindowsApi _windowsApi;

        public DwmOverlayWindowBehaviorStrategy(IWindowsApi windowsApi)
        {
            _windowsApi = windowsApi;
        }

        public void Prepare(IHwndOverlayWindow hwndOverlayWindow)
        {
            // The overlay stays off the taskbar and has no border. Its back colour equals its
            // transparency key and its opacity is zero, so it draws nothing visible.
            hwndOverlayWindow.SetShowInTaskBar(false);
            hwndOverlayWindow.SetFormBorderStyle(FormBorderStyle.None);
            hwndOverlayWindow.SetBackColor(System.Drawing.Color.Magenta);
            hwndOverlayWindow.SetTransparencyKey(System.Drawing.Color.Magenta);
            hwndOverlayWindow.SetOpacity(0);
        }

        public void HandleParentRectangleChanged(IHwndOverlayWindow hwndOverlayWindow, Rect parentRectangle)
        {
            var hwndOverlayWindowRectangle = new Rect(new Point(hwndOverlayWindow.Left, hwndOverlayWindow.Top), new System.Windows.Size(hwndOverlayWindow.Width, hwndOverlayWindow.Height));
            // It moves only when the top-left or bottom-right corner is not close to the parent's.
            // For example, an overlay at (0,0)-(200,100) and a parent at (10,0)-(210,100) differ
            // at the top-left, so SetWindowRect runs.
            if(!PointExtensions.IsCloseTo(hwndOverlayWindowRectangle.TopLeft, parentRectangle.TopLeft) || !PointExtensions.IsCloseTo(hwndOverlayWindowRectangle.BottomRight, parentRectangle.BottomRight))
            {
                _windowsApi.SetWindowRect(hwndOverlayWindow.Handle, parentRectangle);
            }
        }
    }
}
