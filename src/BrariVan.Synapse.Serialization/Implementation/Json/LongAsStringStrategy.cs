using System;

namespace BrariVan.Synapse.Serialization.Implementation.Json
{
	/// <summary>
	/// Serializes/deserializes <see cref="long"/> values as strings in Json.
	/// </summary>
	internal class LongAsStringStrategy : ILongValueStrategy
	{
		public object Serialize(long value)
		{
			// The value is written as text so that values beyond the exact integer range of JSON
			// numbers, 2^53, keep all their digits.
			return Convert.ToString(value);
		}

		public long Deserialize(object value)
		{
			// Accepts numbers as well as numeric text, so it also reads longs written by the
			// numeric strategy.
			return Convert.ToInt64(value);
		}
	}
}
