namespace BrariVan.Common.Extensions
{
    /// <summary>
    /// Tolerant comparison of doubles: two values are close when they differ by less than the
    /// double's machine epsilon, scaled to their magnitude.
    /// </summary>
    public static class DoubleExtensions
    {
        private const double MachineEpsilon = 2.2204460492503131e-016;

        public static bool IsCloseTo(this double value, double other)
        {
            // Also covers equal infinities, whose difference is NaN.
            if (value == other)
                return true;

            var tolerance = (System.Math.Abs(value) + System.Math.Abs(other) + 10.0) * MachineEpsilon;
            var delta = value - other;
            return -tolerance < delta && tolerance > delta;
        }

        /// <summary>Less than the other value and not close to it.</summary>
        public static bool LessThan(this double value, double other)
        {
            return value < other && !value.IsCloseTo(other);
        }

        /// <summary>Greater than the other value and not close to it.</summary>
        public static bool GreaterThan(this double value, double other)
        {
            return value > other && !value.IsCloseTo(other);
        }

        public static bool IsNaN(this double value)
        {
            return double.IsNaN(value);
        }

        /// <summary>Rounded to the nearest whole number (halves to even).</summary>
        public static int ToInt(this double value)
        {
            return (int)System.Math.Round(value);
        }
    }
}
