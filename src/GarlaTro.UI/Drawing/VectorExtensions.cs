using System.Windows;
using GarlaTro.UI.Drawing;
using BrariVan.Common.Extensions;

namespace GarlaTro.UI.Drawing
{
    /// <summary>
    /// Provides extension methods for the <see cref="Vector"/> class.
    /// </summary>
    public static class VectorExtensions
    {
        /// <summary>
        /// Determines if another vector is close to this one, i.e. closer 
        /// than the doubles epsilon constant.
        /// </summary>
        /// <param name="self">This vector.</param>
        /// <param name="value">The other vector.</param>
        /// <returns>True if the other vector is close, false otherwise.</returns>
        public static bool IsCloseTo(this Vector self, Vector value)
        {
            // Each component must be close on its own. The tolerance is whatever the double
            // IsCloseTo extension applies.
            return self.X.IsCloseTo(value.X) && self.Y.IsCloseTo(value.Y);
        }
    }
}
