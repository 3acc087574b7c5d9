/*
 * Wraps a DateTime in a dictionary under a "raw" key whose inner dictionary holds a type tag, the
 * value itself and its ticks as an invariant-culture string; Deserialize expects that same nested
 * shape back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace BrariVan.Synapse.Serialization.Implementation.Json
{
	internal class DateTimeRawStrategy : IDateTimeValueStrategy
	{
		private const string TypeTag = "type";
		private const string RawTag = "raw";
		private const string DateTag = "date";
		private const string TicksTag = "ticks";
		private const string DateTimeType = "DateTime";

		public object Serialize(DateTime value)
		{
			Dictionary<string, object> content = new Dictionary<string, object>
			{
				{ TypeTag, DateTimeType },
				{ DateTag, value },
				{ TicksTag, value.Ticks.ToString(CultureInfo.InvariantCulture) }
			};

			return new Dictionary<string, object>
			{
				{ RawTag, content }
			};
		}

		public DateTime Deserialize(object value)
		{
			Dictionary<string, object> dictionary = (Dictionary<string, object>)((Dictionary<string, object>)value)[RawTag];
			long ticks;
			// Ticks take priority when they parse, giving a UTC value; only a ticks string that
			// fails to parse falls back to converting the stored date entry.
			if (long.TryParse((string)dictionary[TicksTag], out ticks))
			{
				return new DateTime(ticks, DateTimeKind.Utc);
			}
			return Convert.ToDateTime(dictionary[DateTag]);
		}
	}
}
