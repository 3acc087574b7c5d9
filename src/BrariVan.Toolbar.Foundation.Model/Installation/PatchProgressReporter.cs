/*
 * Maps the two patch phases onto one 0–100 percentage. Extraction fills 0–50 and instruction
 * processing fills 50–100, each value truncated to an int.
 */
using System;

namespace BrariVan.Toolbar.Foundation.Model.Installation
{
    internal class PatchProgressReporter
    {
        private readonly IProgress<int> _progress;

        public PatchProgressReporter(IProgress<int> progress)
        {
            _progress = progress;
        }

        internal void ReportProgressExtract(int filesProcessed, int totalZipedFiles)
        {
            // For example, 30 of 120 bytes gives 30 * 50.0 / 120 = 12.5, which is reported as 12.
            _progress.Report((int) ((filesProcessed * 50.0) / (totalZipedFiles)));
        }

        internal void ReportProgressManifestInstructions(int instructionsProcessed, int totalInstructions)
        {
            _progress.Report((50) + (int) ((instructionsProcessed * 50.0) / (totalInstructions)));
        }
    }
}
