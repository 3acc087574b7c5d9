/*
 * Builds a RAM usage report for one application instance. It stores the report type name through
 * Trim(100, true), the instance id, the app key, and six percentile values copied from a
 * dictionary keyed by percentile number. The descriptor is app_mem_r version 1.0.
 */
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.Foundation.Extensions;

namespace BrariVan.Toolbar.DataAccess.Analytic.Autopush.RamUsage
{
    public class ApplicationProcessRamReportEvent : BaseAutopushEvent
    {
        public static ApplicationProcessRamReportEvent Create(Foundation.Instrumentation.ReportType reportType, string appInstanceId, string appKey, System.Collections.Generic.Dictionary<int, int> percentiles)
        {
            // The dictionary must hold keys 50, 70, 90, 95, 99 and 100, or its indexer throws
            // KeyNotFoundException. Other keys are ignored, and each value is stored as int.
            return new ApplicationProcessRamReportEvent
            {
                Data =
                {
                    ["rep_type"] = reportType.ToString().Trim(100, true),
                    ["app_ins_id"] = appInstanceId,
                    ["rep_app_key"] = appKey,
                    ["p_fiftieth"] = percentiles[50],
                    ["p_seventieth"] = percentiles[70],
                    ["p_ninetieth"] = percentiles[90],
                    ["p_ninetyfifth"] = percentiles[95],
                    ["p_ninetyninth"] = percentiles[99],
                    ["p_hundredth"] = percentiles[100]

                }
            };
        }

        public override AutopushEventDescriptor EventDescriptor { get; } =
            new AutopushEventDescriptor("app_mem_r", "1.0");
    }
}
