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
    }
}
