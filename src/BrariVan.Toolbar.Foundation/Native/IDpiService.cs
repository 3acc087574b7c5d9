using System;
using GarlaTro.UI.Internal;
using GarlaTro.UI.WinAPI;

namespace BrariVan.Toolbar.Foundation.Native
{
    /// <summary>
    /// The screens' DPI, handed to the browser host launch; whether it differs from the default 96.
    /// </summary>
    public interface IDpiService
    {
        bool IsMachineWithNonDefaultDpi();
    }

    internal class DpiService : IDpiService
    {
        private const int DefaultDpi = 96;

        public bool IsMachineWithNonDefaultDpi()
        {
            IntPtr screen = NativeMethods.GetDC(IntPtr.Zero);
            try
            {
                return NativeMethods.GetDeviceCaps(screen, DeviceProperty.LogPixelsX) != DefaultDpi;
            }
            finally
            {
                NativeMethods.ReleaseDC(IntPtr.Zero, screen);
            }
        }
    }
}
