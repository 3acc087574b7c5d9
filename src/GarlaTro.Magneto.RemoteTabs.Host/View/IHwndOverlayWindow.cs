/*
 * Native overlay window contract built on the AvalonDock ITransparentWindow. It exposes Windows
 * Forms style settings such as taskbar visibility, border style, back color, transparency key and
 * opacity. It also exposes position, size and the native window handle.
 */
using System.Drawing;
using System.Windows.Forms;
using Xceed.Wpf.AvalonDock.Controls;

namespace GarlaTro.Magneto.RemoteTabs.Host.View
{
    public interface IHwndOverlayWindow : ITransparentWindow
    {
        void SetShowInTaskBar(bool show);
        void SetFormBorderStyle(FormBorderStyle borderStyle);
        void SetBackColor(Color backColor);
        /// <summary>
        /// In Windows Forms, pixels matching the transparency key color are drawn transparent.
        /// </summary>
        void SetTransparencyKey(Color transparencyColor);
        void SetOpacity(double opacity);
        double Width { get; set; }
        double Height { get; set; }
        double Left { get; set; }
        double Top { get; set; }
        /// <summary>
        /// The native window handle, as an IntPtr, for code that works with the window outside WPF.
        /// </summary>
        System.IntPtr Handle { get; }
    }
}
