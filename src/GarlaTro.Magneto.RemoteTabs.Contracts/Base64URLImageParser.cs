/*
 * Turns an image data URL into a WPF BitmapImage. It returns null rather than throwing when the
 * input is null, doesn't match the pattern, isn't valid Base64 or can't be decoded as an image.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Media.Imaging;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    public static class Base64URLImageParser
    {
        /// <summary>
        /// Not anchored, so a match may start anywhere in the string; "type" lazily takes
        /// everything up to the first comma and "data" everything after. For
        /// "data:image/png;base64,iVBO", type is "png;base64" and data is "iVBO".
        /// </summary>
        private static readonly Regex ImageRegex = new Regex("data:image/(?<type>.+?),(?<data>.+)");

        public static BitmapImage ConvertStringToImage(string dataUrl) {
            var imageBytes = GetBytesFromDataUrl(dataUrl);
            if (imageBytes == null) return null;

            try
            {
                BitmapImage img = new BitmapImage();
                img.BeginInit();

                img.StreamSource = new MemoryStream(imageBytes);

                img.EndInit();
                return img;
            }
            catch
            {
                return null;
            }
        }

        private static byte[] GetBytesFromDataUrl(string dataUrl) {
            if (dataUrl == null) return null;

            var matched = ImageRegex.Match(dataUrl);
            if (matched.Success)
            {
                var base64Data = matched.Groups["data"].Value;

                byte[] imageBytes;
                try
                {
                    // The data part is decoded as Base64 without checking for a base64 marker.
                    // Invalid text throws FormatException, which becomes null.
                    imageBytes = Convert.FromBase64String(base64Data);
                }
                catch
                {
                    return null;
                }

                return imageBytes;
            }
            else return null;
        }
    }
}
