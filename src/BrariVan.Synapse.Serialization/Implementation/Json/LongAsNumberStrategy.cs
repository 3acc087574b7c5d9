using System;

namespace BrariVan.Synapse.Serialization.Implementation.Json
{
	/// <summary>
	/// Serializes/deserializes <see cref="long"/> values as numbers in Json.
	/// </summary>
	internal class LongAsNumberStrategy : ILongValueStrategy
	{
		public object Serialize(long value)
		{
			return value;
		}

		public long Deserialize(object value)
		{
			// Convert.ToInt64 accepts either a number or numeric text, so this reader also takes
			// longs written as strings.
			return Convert.ToInt64(value);
		}
	}
}
