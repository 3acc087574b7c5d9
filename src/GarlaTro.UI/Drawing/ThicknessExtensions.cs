using System;
using System.Windows;
using BrariVan.Common.Extensions;

namespace GarlaTro.UI.Drawing
{
    /// <summary>
    /// Provides extension methods for the <see cref="Thickness"/> class.
    /// </summary>
    public static class ThicknessExtensions
    {
        /// <summary>
        /// Determines if the thickness is valid, i.e it has only positive, finite values.
        /// </summary>
        /// <param name="thickness">This thickness</param>
        public static bool IsValid(this Thickness thickness)
        {
            // Zero counts as valid; only negative sides fail here.
            if (thickness.Left < 0 || thickness.Right < 0 || thickness.Top < 0 || thickness.Bottom < 0)
            {
                return false;
            }

            // NaN compares false against 0, so it passes the sign check above and needs its own
            // test.
            if (double.IsNaN(thickness.Left) || double.IsNaN(thickness.Right) || double.IsNaN(thickness.Top) || double.IsNaN(thickness.Bottom))
            {
                return false;
            }

            // Positive infinity also passes the sign check.
            if (double.IsPositiveInfinity(thickness.Left) || double.IsPositiveInfinity(thickness.Right) || double.IsPositiveInfinity(thickness.Top) || double.IsPositiveInfinity(thickness.Bottom))
            {
                return false;
            }

            if (double.IsNegativeInfinity(thickness.Left) || double.IsNegativeInfinity(thickness.Right) || double.IsNegativeInfinity(thickness.Top) || double.IsNegativeInfinity(thickness.Bottom))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Multiplies this thickness with a factor.
        /// </summary>
        /// <param name="thickness">This thickness.</param>
        /// <param name="factor">The factor to use.</param>
        /// <returns>The new, resulting thickness.</returns>
        public static Thickness Multiply(this Thickness thickness, double factor)
        {
            // Each side is scaled on its own, e.g. (1,2,3,4) times 2 gives (2,4,6,8). A negative
            // factor gives a thickness that IsValid rejects.
            return new Thickness
            {
                Left = thickness.Left * factor,
                Top = thickness.Top * factor,
                Right = thickness.Right * factor,
                Bottom = thickness.Bottom * factor
            };
        }

        /// <summary>
        /// Adds another thickness to this thickness and returns the sum.
        /// </summary>
        /// <param name="thickness">This thickness.</param>
        /// <param name="other">The other thickness.</param>
        /// <returns>The sum of the thicknesses.</returns>
        public static Thickness Add(this Thickness thickness, Thickness other)
        {
            return new Thickness
            {
                Left = thickness.Left + other.Left,
                Top = thickness.Top + other.Top,
                Right = thickness.Right + other.Right,
                Bottom = thickness.Bottom + other.Bottom
            };
        }

        /// <summary>
        /// Inflates this thickness by making a rectangle larger by this thickness.
        /// </summary>
        /// <param name="thickness">The thickness for manipulations.</param>
        /// <param name="rect">The rectangle to inflate.</param>
        /// <returns>The inflated rectangle.</returns>
        public static Rect InflateRect(this Thickness thickness, Rect rect)
        {
            // Example: rect (10,10,100,50) with a uniform thickness of 5 becomes (5,5,110,60). The
            // Rect constructor throws if a negative thickness makes the width or height negative.
            return new Rect(
                rect.Left - thickness.Left,
                rect.Top - thickness.Top,
                rect.Width + thickness.Left + thickness.Right,
                rect.Height + thickness.Top + thickness.Bottom);
        }

        /// <summary>
        /// Deflates this thickness by making a rectangle smaller by this thickness.
        /// </summary>
        /// <param name="thickness">The thickness for manipulations.</param>
        /// <param name="rect">The rectangle to deflate.</param>
        /// <returns>The deflated rectangle.</returns>
        public static Rect DeflateRect(this Thickness thickness, Rect rect)
        {
            // Width and height are clamped at 0 because Rect rejects negative sizes, but the
            // position still moves. Example: width 8 with left and right of 5 gives width 0 at x +
            // 5.
            return new Rect(
                rect.Left + thickness.Left,
                rect.Top + thickness.Top,
                Math.Max(0, rect.Width - thickness.Left - thickness.Right),
                Math.Max(0, rect.Height - thickness.Top - thickness.Bottom));
        }

        /// <summary>
        /// Returns whether this thickness is empty.
        /// </summary>
        /// <param name="thickness">This thickness.</param>
        public static bool IsEmpty(this Thickness thickness)
        {
            // Uses the tolerant comparison, so tiny rounding leftovers still count as empty.
            return IsZero(thickness.Left) &&
                   IsZero(thickness.Top) &&
                   IsZero(thickness.Right) &&
                   IsZero(thickness.Bottom);
        }

        /// <summary>
        /// Returns whether this thickness has a uniform value from all sides.
        /// </summary>
        /// <param name="thickness">This thickness.</param>
        /// <returns>Whether the thickness is uniform.</returns>
        public static bool IsUniform(this Thickness thickness)
        {
            // All sides are compared to Left. The comparison is tolerant, so sides that are nearly
            // equal count as uniform.
            return thickness.Left.IsCloseTo(thickness.Top) &&
                   thickness.Left.IsCloseTo(thickness.Right) &&
                   thickness.Left.IsCloseTo(thickness.Bottom);
        }

        /// <summary>
        /// Determines if a value is zero.
        /// </summary>
        /// <param name="value">The value.</param>
        private static bool IsZero(double value)
        {
            return value.IsCloseTo(0.0);
        }
    }
}
