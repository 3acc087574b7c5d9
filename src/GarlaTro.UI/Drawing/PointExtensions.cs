using System.Windows;
using BrariVan.Common.Extensions;

namespace GarlaTro.UI.Drawing
{
    /// <summary>
    /// Provides extension methods for the <see cref="Point"/> class.
    /// </summary>
    public static class PointExtensions
    {
        /// <summary>
        /// Determines if another point is close to this one, i.e. closer 
        /// than the doubles epsilon constant.
        /// </summary>
        /// <param name="self">This point.</param>
        /// <param name="value">The other point.</param>
        /// <returns>True if the other point is close, false otherwise.</returns>
        public static bool IsCloseTo(this Point self, Point value)
        {
            // Each coordinate must be close on its own. The tolerance is whatever the double
            // IsCloseTo extension applies.
            return self.X.IsCloseTo(value.X) && self.Y.IsCloseTo(value.Y);
        }
    }
}
