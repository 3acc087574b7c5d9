/*
 * Raw JSON form of a date-time: a type tag that the constructor sets to "DateTime", plus a date
 * and a tick count, each of which may be null.
 */
using System;

using Newtonsoft.Json;

namespace BrariVan.Synapse.WebBrowser.Internal.JsonSerialization
{
	sealed class DateTimeRawDto
	{
		public DateTimeRawDto()
		{
			DateTimeType = "DateTime";
		}

		[JsonProperty("type")]
		public string DateTimeType { get; set; }

		[JsonProperty("date")]
		public DateTime? Date { get; set; }

		[JsonProperty("ticks")]
		public long? Ticks { get; set; }
	}
}
