/*
 * Formats a byte count as a size with two decimals and a 1024-based unit suffix.
 */
using System;
using System.Globalization;

namespace BrariVan.Toolbar.Foundation
{
    public static class FileSizeHelper
    {
        private static readonly string[] SizeSuffixes = { "bytes", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };

        public static string GetFileSizeRepresentation(this long value)
        {
            if (value < 0)
            {
                return "-" + GetFileSizeRepresentation(-value);
            }

            if (value == 1)
            {
                return "1 byte";
            }

            if (value < 1024)
            {
                return value + " bytes";
            }

            var mag = (int) Math.Log(value, 1024);

            var adjustedSize = (decimal) value / (1L << (mag * 10));

            // A scaled size of 1000 or more moves up one unit. For example, 1,048,000 bytes scales
            // to 1023.44 KB and so prints as 1.00 MB instead.
            if (adjustedSize >= 1000)
            {
                mag++;
                adjustedSize /= 1024;
            }

            return string.Format(CultureInfo.CurrentCulture, "{0:n2} {1}", adjustedSize, SizeSuffixes[mag]);
        }
    }
}
