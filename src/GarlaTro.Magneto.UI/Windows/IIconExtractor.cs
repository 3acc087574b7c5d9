using System;
using System.Windows.Media;

namespace GarlaTro.Magneto.UI.Windows
{
   /// <summary>
   /// Reads the icon of another process's window.
   /// </summary>
   internal interface IIconExtractor
   {
      bool TryGetWindowIcon(IntPtr windowHandle, WmGetIconType iconType, out ImageSource iconImageSource);
   }

   /// <summary>
   /// Which icon WM_GETICON asks for (its wParam).
   /// </summary>
   internal enum WmGetIconType
   {
      Small = 0,
      Big = 1,
      Small2 = 2
   }
}
