/*
 * Converts a window's icon into a WPF image by sending WM_GETICON through the injected Windows API
 * and copying the returned icon handle into a BitmapSource.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using BrariVan.Common;
using GarlaTro.UI.WinAPI;
using Icon = System.Drawing.Icon;

namespace GarlaTro.Magneto.UI.Windows
{
   [ExcludeFromCodeCoverage]
   internal sealed class IconExtractor : IIconExtractor
   {
      private readonly IWindowsApi _windowsApi;

      public IconExtractor(IWindowsApi windowsApi)
      {
         Guard.ArgumentIsNotNull(windowsApi, nameof(windowsApi));

         _windowsApi = windowsApi;
      }

      /// <summary>
      /// Returns false with a null image when the window reports no icon of the requested type.
      /// Otherwise the bitmap spans the icon's full size, so a 32x32 icon gives a 32x32 source, and
      /// the Icon wrapper is disposed after copying.
      /// </summary>
      public bool TryGetWindowIcon(IntPtr windowHandle, WmGetIconType iconType, out ImageSource iconImageSource)
      {
         iconImageSource = null;

         var hIconResult = _windowsApi.SendMessage(windowHandle, WindowsMessage.WM_GETICON, new IntPtr((int)iconType),
            IntPtr.Zero);

         if(hIconResult == IntPtr.Zero)
         {
            return false;
         }

         using(var icon = Icon.FromHandle(hIconResult))
         {
            iconImageSource = Imaging.CreateBitmapSourceFromHIcon(icon.Handle,
               new Int32Rect(0, 0, icon.Width, icon.Height), BitmapSizeOptions.FromEmptyOptions());
         }

         return true;
      }
   }
}
