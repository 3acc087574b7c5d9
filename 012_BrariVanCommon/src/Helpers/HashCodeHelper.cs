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
    }
}
