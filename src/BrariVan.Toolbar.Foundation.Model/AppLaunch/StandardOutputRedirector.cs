/*
 * Copies a launched app's standard output and error streams into a timestamped log file under that
 * app's log directory. The public entry point schedules the copy on the thread pool and returns at
 * once; failures are only logged. The copy creates the directory, appends to the file, drains both
 * streams concurrently line by line through one synchronized writer, and deletes the file
 * afterwards if neither stream produced a line.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Time;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
    internal sealed class StandardOutputRedirector : IStandardOutputRedirector
    {
        /// <summary>
        /// Format for the log file name; placeholder 0 receives the current time from the date
        /// service, formatted down to milliseconds.
        /// </summary>
        private const string DefaultOutputLogFile = "StandardOutput_{0:yyyyMMddHHmmssfff}.log";
        private readonly IFileSystem _fileSystem;
        private readonly IToolbarDirectoriesProvider _toolbarDirectoriesProvider;
        private readonly IDateTimeService _dateTimeService;
        private static readonly ILog Log = LogManager.GetLogger(typeof(StandardOutputRedirector).Name);

        public StandardOutputRedirector(IFileSystem fileSystem, IToolbarDirectoriesProvider toolbarDirectoriesProvider,
            IDateTimeService dateTimeService)
        {
            _fileSystem = fileSystem;
            _toolbarDirectoriesProvider = toolbarDirectoriesProvider;
            _dateTimeService = dateTimeService;
        }

        public void RedirectStandardOutputToLogFile(string appKey, StreamReader output, StreamReader error)
        {
            // Nothing is awaited here, so the caller is not blocked while the app runs; any
            // exception from the background copy is logged together with the app key.
            TaskHelper.IgnoreAwait(
                TaskHelper.ScheduleOnThreadPool(() => RedirectStandardOutputToLogFileInternal(appKey, output, error)),
                Log, "Exception during capturing standard input for {0}", appKey);
        }

        private async Task RedirectStandardOutputToLogFileInternal(string appKey, StreamReader output, StreamReader error)
        {
            var appLogDirectory = _toolbarDirectoriesProvider.GetAppLogDirectory(appKey);
            _fileSystem.CreateDirectory(appLogDirectory);
            var outputFilePath = Path.Combine(appLogDirectory,
                string.Format(DefaultOutputLogFile, _dateTimeService.Now()));

            Log.InfoFormat("Capturing stdout of '{0}' to '{1}'", appKey, outputFilePath);

            var isEmpty = true;
            using (var fileStream = _fileSystem.OpenFileForWrite(outputFilePath))
            {
                // Moves to the end so an existing file with the same name is appended to rather
                // than overwritten.
                fileStream.Seek(0, SeekOrigin.End);

                using (var fileWriter = new StreamWriter(fileStream))
                {
                    // Each line is pushed to the file stream as soon as it is written, rather than
                    // held in the writer's buffer until disposal.
                    fileWriter.AutoFlush = true;
                    // Two readers write through this at the same time, so access is serialized;
                    // lines from output and error interleave in arrival order without mixing
                    // within a line.
                    using (var writer = TextWriter.Synchronized(fileWriter))
                    {
                        // One task per stream, each reading until ReadLineAsync returns null at
                        // end of stream; WhenAll keeps the writer and file open until both streams
                        // are exhausted.
                        await Task.WhenAll(new[] { output, error }
                                .Select(x => TaskHelper.ScheduleOnThreadPool(async () =>
                                {
                                    string line;
                                    while ((line = await x.ReadLineAsync().ConfigureAwait(false)) != null)
                                    {
                                        await writer.WriteLineAsync(line).ConfigureAwait(false);
                                        // Shared flag written by either reader task; it stays true
                                        // only if neither stream yielded a single line.
                                        isEmpty = false;
                                    }
                                }))
                                .ToArray()).ConfigureAwait(false);
                    }
                }
            }

            // Runs after the using blocks have closed the file, so the file can be removed.
            if (isEmpty)
            {
                Log.InfoFormat("Removing stdout log of {0} because it is empty", appKey);
                _fileSystem.DeleteFileSafe(outputFilePath);
            }
        }
    }
}
