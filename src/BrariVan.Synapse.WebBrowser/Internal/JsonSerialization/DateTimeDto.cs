using System;

using Newtonsoft.Json;

namespace BrariVan.Synapse.WebBrowser.Internal.JsonSerialization
{
	/// <summary>
	/// Wraps the date in a nested "raw" object that stores both ticks and date.
	/// </summary>
	sealed class DateTimeDto
	{
		public DateTimeDto()
		{
			DateTimeRaw = new DateTimeRawDto();
		}

		[JsonProperty("raw")]
		internal DateTimeRawDto DateTimeRaw { get; private set; }

		[JsonIgnore]
		public DateTime? Date
		{
			get { return DateTimeRaw.Date; }
			set { DateTimeRaw.Date = value; }
		}

		[JsonIgnore]
		public long? Ticks
		{
			get { return DateTimeRaw.Ticks; }
			set { DateTimeRaw.Ticks = value; }
		}

		[JsonIgnore]
		public DateTime DateTime
		{
			get
			{
				// Ticks win when both are set, so a date with an offset cannot shift the result.
				if (Ticks.HasValue)
				{
					// Order is important: Ticks are always in UTC,
					// but Date can be 'smart', e.g. have Utc offset
					return new DateTime(Ticks.Value, DateTimeKind.Utc);
				}

				if (Date.HasValue)
				{
					return Date.Value;
				}

				// Parsing requires at least one of ticks or date.
				throw new InvalidOperationException("Cannot parse DateTime object because both Ticks and Date properties absent");
			}
			set
			{
				// Stores local dates as UTC ticks, since the getter reads ticks back
				// as UTC.
				Ticks = value.Kind == DateTimeKind.Local ? value.ToUniversalTime().Ticks : value.Ticks;
				Date = value;
			}
		}
	}
}
