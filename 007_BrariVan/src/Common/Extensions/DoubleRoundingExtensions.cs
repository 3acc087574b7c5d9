using System;

namespace BrariVan.Common.Extensions
{
    /// <summary>
    /// Turns device-independent coordinates and sizes into the whole pixels native window calls take.
    /// </summary>
    public static class DoubleRoundingExtensions
    {
        /// <summary>
        /// The nearest whole number (halves away from zero).
        /// </summary>
        public static int ToInt(this double value)
        {
            return (int)Math.Round(value, MidpointRounding.AwayFromZero);
        }
    }
}
