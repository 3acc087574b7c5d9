/*
 * Loads the host's icon from an .ico file embedded in this assembly, found by joining the class's
 * namespace with the file name.
 */
using System;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace BrariVan.Toolbar.WebBrowsers.IE.Host
{
    internal static class IEIconProvider
    {
        private readonly static ILog Log = LogManager.GetLogger(typeof (IEIconProvider));

        public static ImageSource GetIcon()
        {
            // Any failure, such as a missing resource or an image that cannot be decoded, is
            // logged and turned into a null result.
            try
            {
                using (var iconStream = EmbeddedResourceHelper.GetFileStream(typeof (IEIconProvider).Namespace
                                                                             + ".LanriTia.ico"))
                {
                    // BitmapCacheOption.OnLoad decodes the whole image right away, so the frame
                    // stays usable after the stream is disposed at the end of the using block.
                    BitmapFrame bitmapImage = BitmapFrame.Create(iconStream,
                                                                   BitmapCreateOptions.None,
                                                                   BitmapCacheOption.OnLoad);
                    return bitmapImage;
                }
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("Exception while creating BitmapImage", ex);
                return null;
            }
        }    
    }
}
