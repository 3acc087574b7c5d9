using System;

namespace BrariVan.Synapse.Serialization.Implementation.Json
{
	/// <summary>
	/// Date time values are deserialized explicitly to UTC.
	/// </summary>
	internal class DateTimeTicksStrategy : IDateTimeValueStrategy
	{
		public object Serialize(DateTime value)
		{
			return value.Ticks;
		}

		public DateTime Deserialize(object value)
		{
			// Ticks are read as UTC because the writer turns every value to universal time before
			// it is serialized.
			return new DateTime(Convert.ToInt64(value), DateTimeKind.Utc);
		}
	}
}
