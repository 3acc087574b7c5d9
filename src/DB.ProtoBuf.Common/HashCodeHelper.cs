/*
 * Provides the hash building blocks used by the message types. Sequences fold with seed 17 and
 * multiplier 31, and a value equal to its type's default hashes to 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DB.ProtoBuf.Common
{
    public static class HashCodeHelper
    {
        private const int InitialPrimeNumber = 17;
	    private const int PrimeNumber = 31;

        public static int GetArrayHashCode<T>(T[] array)
	    {
	        // Null and empty both give 0; a one-element array holding a default value gives 17 *
	        // 31 + 0 = 527.
	        if (array == null || array.Length == 0)
	        {
	            return 0;
	        }

	        int hashCode = InitialPrimeNumber;
	        for (int i = 0; i < array.Length; i++)
	        {
	            hashCode = PrimeNumber * hashCode + GetHashCode(array[i]);
	        }

	        return hashCode;
	    }

        public static int GetCollectionHashCode<T>(List<T> list)
        {
            // Null and empty lists give 0, matching GetArrayHashCode for the same elements.
            if (list == null || !list.Any())
            {
                return 0;
            }

            int hashCode = InitialPrimeNumber;
            foreach (T item in list)
            {
                hashCode = PrimeNumber*hashCode + GetHashCode(item);
            }

            return hashCode;
        }

        public static int GetHashCode<T>(T value)
	    {
	        // A value equal to default(T), such as null, 0 or an enum's zero member, gives 0
	        // without calling GetHashCode, so a null never throws.
	        return EqualityComparer<T>.Default.Equals(value, default(T)) ? 0 : value.GetHashCode ();
	    }
	    
        public static int Combine(this int hashCode, int secondHashCode)
	    {
	        // Order matters: Combine(1, 2) = 33 but Combine(2, 1) = 63.
	        return hashCode*PrimeNumber + secondHashCode;
	    }
    }
}
