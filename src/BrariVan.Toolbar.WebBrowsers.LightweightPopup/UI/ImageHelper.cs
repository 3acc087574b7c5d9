/*
 * Turns image bytes into frozen WPF images. Null, empty or undecodable input falls back to a
 * default icon loaded from an embedded resource.
 */
using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using BrariVan.Toolbar.Foundation;
using Common.Logging;

namespace BrariVan.Toolbar.WebBrowsers.LightweightPopup.UI
{
    public static class ImageHelper
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ImageHelper));
        /// <summary>
        /// Lazy loads the default icon on first use only. If loading fails, GetDefaultIcon returns
        /// null, that null is cached, and every later fallback returns null.
        /// </summary>
        private static readonly Lazy<ImageSource> DefaultIconLazy = new Lazy<ImageSource>(GetDefaultIcon);

        private static ImageSource DefaultIcon => DefaultIconLazy.Value;

        public static ImageSource LoadImageOrDefault(byte[] imageBytes)
        {
            // Empty input is rejected before decoding, so it never reaches the exception path.
            if (imageBytes == null || imageBytes.Length == 0)
            {
                return DefaultIcon;
            }
            try
            {
                return LoadImage(imageBytes);
            }
            catch (Exception exception)
            {
                Log.Error("Exception while loading image. Using default icon.", exception);
                return DefaultIcon;
            }
        }

        private static ImageSource GetDefaultIcon()
        {
            try
            {
                byte[] bytes = EmbeddedResourceHelper.GetFileBytes($"{typeof(ImageHelper).Namespace}.Resources.Application_NoIcon.png", false);
                return LoadImage(bytes);
            }
            catch (Exception exception)
            {
                Log.Error("Exception while loading default icon from resources.", exception);
                return null;
            }
        }

        /// <summary>
        /// Decoding errors surface from EndInit and are caught by the callers. IgnoreColorProfile
        /// skips embedded color profiles. Freeze makes the image immutable, so it can be used from
        /// threads other than the one that created it.
        /// </summary>
        private static ImageSource LoadImage(byte[] imageBytes)
        {
            var result = new BitmapImage();
            result.BeginInit();
            result.StreamSource = new MemoryStream(imageBytes);
            result.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
            result.EndInit();
            result.Freeze();
            return result;
        }
    }
}
