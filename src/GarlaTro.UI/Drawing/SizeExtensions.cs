using System.Windows;
using BrariVan.Common.Extensions;


namespace GarlaTro.UI.Drawing
{
    /// <summary>
    /// Provides extension methods for the <see cref="Size"/> class.
    /// </summary>
    public static class SizeExtensions
    {
        /// <summary>
        /// Determines if another size is close to this one, i.e. closer 
        /// than the double's epsilon constant.
        /// </summary>
        /// <param name="self">This size.</param>
        /// <param name="value">The other size.</param>
        /// <returns>True if the other size is close, false otherwise.</returns>
        public static bool IsCloseTo(this Size self, Size value)
        {
            // Width and height must each be close on their own. The tolerance is whatever the
            // double IsCloseTo extension applies.
            return self.Width.IsCloseTo(value.Width) && self.Height.IsCloseTo(value.Height);
        }
    }
}
