/*
 * Null-tolerant progress reporting; the streaming form turns a byte count into a whole percentage.
 */
using System;

namespace BrariVan.Toolbar.Foundation.Extensions
{
    public static class ProgressExtensions
    {
        public static void TryReportPercentage(this IProgress<int> progress, int percentage)
        {
            if (progress != null)
            {
                progress.Report(percentage);
            }
        }

        public static void TryReportStreamingPercentage(this IProgress<int> progress, long transferred, long total)
        {
            if (progress == null)
            {
                return;
            }

            // Truncates toward zero, e.g. 250 of 1000 gives 25 and 999 of 1000 gives 99; a total
            // of 0 counts as complete, giving 100.
            var percentage = total == 0 ? 100 : (int)(((double)transferred / total) * 100);
            progress.TryReportPercentage(percentage);
        }
    }
}
