namespace BrariVan.Common.Helpers
{
    /// <summary>
    /// Combines the hash codes of several values into one; a null value counts as 0.
    /// </summary>
    public static class HashCodeHelper
    {
        private const int InitialPrimeNumber = 17;
        private const int PrimeNumber = 31;

        public static int GetHashCode(params object[] values)
        {
            unchecked
            {
                var hashCode = InitialPrimeNumber;
                foreach (var value in values)
                {
                    hashCode = PrimeNumber * hashCode + (value?.GetHashCode() ?? 0);
                }
                return hashCode;
            }
        }

        /// <summary>
        /// Order-sensitive: Combine(2, 3) differs from Combine(3, 2). A null value counts as 0.
        /// </summary>
        public static int Combine<T>(this int hashCode, T value)
        {
            unchecked
            {
                return hashCode * PrimeNumber + (ReferenceEquals(value, null) ? 0 : value.GetHashCode());
            }
        }

        public static int CombineHashCode(int hashCode, int secondHashCode)
        {
            unchecked
            {
                return hashCode * PrimeNumber + secondHashCode;
            }
        }
    }
}
