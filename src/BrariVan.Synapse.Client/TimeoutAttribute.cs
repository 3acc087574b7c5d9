/*
 * Attribute carrying a timeout, given as a TimeSpan or in milliseconds; for example, 1500 becomes
 * 1.5 seconds.
 */
using System;

namespace BrariVan.Synapse.Client
{
	internal sealed class TimeoutAttribute : Attribute
	{
		public TimeoutAttribute(TimeSpan value)
		{
			Value = value;
		}

		public TimeoutAttribute(int milliseconds)
		{
			Value = TimeSpan.FromMilliseconds(milliseconds);
		}

		public TimeSpan Value { get; private set; }
	}
}
