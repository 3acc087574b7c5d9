using System.Collections.Generic;

namespace BrariVan.Synapse.Helpers
{
    /// <summary>
    /// Hash codes of the model's entities: values combined in order (as the common HashCodeHelper does),
    /// collections regardless of order.
    /// </summary>
    public static class HashCodeHelper
    {
        /// <summary>
        /// Order-sensitive: Combine(2, 3) differs from Combine(3, 2). A null value counts as 0.
        /// </summary>
        public static int Combine<T>(this int hashCode, T value)
        {
            return Common.Helpers.HashCodeHelper.Combine(hashCode, value);
        }

        /// <summary>
        /// The same items in any order give the same hash code; a null collection gives 0.
        /// </summary>
        public static int GetHashCodeRegardlessOrder<T>(this IEnumerable<T> items)
        {
            var hashCode = 0;
            if (items == null)
            {
                return hashCode;
            }

            foreach (var item in items)
            {
                unchecked
                {
                    hashCode += GetHashCode(item);
                }
            }

            return hashCode;
        }

        private static int GetHashCode<T>(T value)
        {
            return ReferenceEquals(value, null) ? 0 : value.GetHashCode();
        }
    }
}
