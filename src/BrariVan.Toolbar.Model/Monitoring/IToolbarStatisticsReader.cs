/*
 * Contract reading averaged bandwidth and latency, each read resetting its average, plus update
 * duration.
 */
using System;

namespace BrariVan.Toolbar.Model.Monitoring
{
	public interface IToolbarStatisticsReader
	{
		double ReadBandwidthAverageAndReset();
		double ReadLatencyAverageAndReset();
		TimeSpan ReadToolbarUpdateDuration();
	}
}
