/*
 * Hands paths to the Windows shell: directories and file selection go to explorer.exe with the
 * path in quotes so spaces survive, and documents go through shell execution to their associated
 * program. The returned Process objects are disposed at once, which releases only their handles
 * and leaves the programs running; the null checks cover Process.Start returning no process.
 */
using System.Diagnostics;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.Processes
{
    /// <summary>
    /// Opens directories and documents through the Windows shell (Explorer and file associations).
    /// </summary>
    public class NonExecutableFileOpener : INonExecutableFileOpener
    {
        private static readonly ILog Log = LogManager.GetLogger<NonExecutableFileOpener>();

        public void OpenDirectory(string directoryPath)
        {
            Log.InfoFormat("Opening directory {0}", directoryPath);
            Process.Start("explorer.exe", $"\"{directoryPath}\"")?.Dispose();
        }

        public void OpenFile(string filePath)
        {
            Log.InfoFormat("Opening file {0}", filePath);
            Process.Start(new ProcessStartInfo(filePath) { UseShellExecute = true })?.Dispose();
        }

        public void ShowFileInExplorer(string filePath)
        {
            Log.InfoFormat("Showing file {0} in Explorer", filePath);
            Process.Start("explorer.exe", $"/select,\"{filePath}\"")?.Dispose();
        }
    }
}
