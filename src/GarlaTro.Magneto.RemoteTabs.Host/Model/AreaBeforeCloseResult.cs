/*
 * Holds what is shown for an area about to close: its key, a title and a warning DTO. The DTO's
 * Base64 PNG icon is decoded into a frozen WPF image on first read, and a small transparent bitmap
 * is used when there is no icon.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
    public class AreaBeforeCloseResult
    {
        public AreaBeforeCloseResult(UiKey areaId)
        {
            AreaId = areaId;
        }

        public UiKey AreaId { get; private set; }

        public OnBeforeCloseWarningDto OnBeforeCloseWarningDto { get; set; }

        public string Title { get; set; }

        public ImageSource Icon
        {
            get
            {
                // Without a DTO or icon, the placeholder is returned and nothing is stored in
                // _icon, so a DTO set later is still decoded.
                if (OnBeforeCloseWarningDto == null || OnBeforeCloseWarningDto.Icon == null)
                {
                    return GetEmptyImage();
                }

                if (_icon == null)
                {
                    // Convert.FromBase64String throws FormatException on text that is not Base64,
                    // and that exception reaches whoever reads Icon.
                    byte[] pngBytes = Convert.FromBase64String(OnBeforeCloseWarningDto.Icon);
                    _icon = GetImageFromPngBytesSafe(pngBytes);
                }

                return _icon;
            }
        }

        public ImageSource GetImageFromPngBytesSafe(byte[] pngBytes)
        {
            if (pngBytes == null || pngBytes.Length == 0)
            {
                return GetEmptyImage();
            }

            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.StreamSource = new MemoryStream(pngBytes); // original bytes
            bitmap.EndInit();
            bitmap.Freeze();

            return bitmap;
        }


        private ImageSource GetEmptyImage()
        {
            if (_emptyImage == null)
            {
                // At 1 bit per pixel, a 2-pixel row fits in one byte, so stride 1 works. The
                // zeroed buffer sets every pixel to palette index 0, which is Transparent.
                _emptyImage = BitmapSource.Create(2, 2, 96, 96, PixelFormats.Indexed1,
                    new BitmapPalette(new List<Color> {Colors.Transparent}), new byte[4], 1);
                _emptyImage.Freeze();
            }

            return _emptyImage;
        }

        private BitmapSource _emptyImage;
        private ImageSource _icon;
    }
}
