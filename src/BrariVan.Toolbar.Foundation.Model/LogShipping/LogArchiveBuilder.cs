/*
 * Stages log directories in a temporary folder and packs them into a zip archive. The Include
 * methods copy directories into the staging folder, whose path comes from
 * GetUniqueTempDirectoryPath the first time it is needed. Build then runs the cleanup service on
 * that folder, compresses it to LogsArchiveDirectory/<timestamp>/logs.zip and returns a
 * LogArchive. Dispose deletes the staging folder, so callers use the builder in the order
 * Include…, Build, Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Compression;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.IO;

namespace BrariVan.Toolbar.Foundation.Model.LogShipping
{
    internal class LogArchiveBuilder : ILogArchiveBuilder, IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger<LogArchiveBuilder>();

        private readonly IFileSystem _fileSystem;
        private readonly ICompressionService _compressionService;
        private readonly IToolbarDirectoriesProvider _toolbarDirectoriesProvider;
        private readonly ILogCleanupService _logCleanupService;
        /// <summary>
        /// One staging folder per builder; every copy, the cleanup and the compression share this
        /// single path.
        /// </summary>
        private readonly Lazy<string> _archiveDirPath;
        /// <summary>
        /// Keyed by LogDirectory, so a second AppLogInfo for the same directory is ignored and the
        /// first one wins.
        /// </summary>
        private readonly Dictionary<string, AppLogInfo> _includedAppLogs = new Dictionary<string, AppLogInfo>();

        public LogArchiveBuilder(IFileSystem fileSystem, ICompressionService compressionService, IToolbarDirectoriesProvider toolbarDirectoriesProvider, ILogCleanupService logCleanupService)
        {
            _fileSystem = fileSystem;
            _compressionService = compressionService;
            _toolbarDirectoriesProvider = toolbarDirectoriesProvider;
            _logCleanupService = logCleanupService;
            _archiveDirPath = new Lazy<string>(() => _toolbarDirectoriesProvider.GetUniqueTempDirectoryPath());
        }

        public void IncludeDirectoryIfExist(string directoryPath, string targetDirectory = null)
        {
            AddDirectoryIfExist(directoryPath, targetDirectory);
        }

        public void IncludeAppLogDirectoryIfExist(AppLogInfo appLogInfo)
        {
            // The app is recorded after the copy attempt even when its directory did not exist.
            if (!_includedAppLogs.ContainsKey(appLogInfo.LogDirectory))
            {
                // With queries, only the queried subfolders and filters are copied; with none, the
                // whole log directory is.
                if (appLogInfo.LogQueries != null && appLogInfo.LogQueries.Any())
                {
                    CopyAccordingQueriesIfExists(appLogInfo.LogQueries, appLogInfo.LogDirectory, appLogInfo.DirectoryOverride);
                }
                else
                {
                    AddDirectoryIfExist(appLogInfo.LogDirectory, appLogInfo.DirectoryOverride);
                }

                _includedAppLogs.Add(appLogInfo.LogDirectory, appLogInfo);
            }
        }

        public async Task<ILogArchive> Build(bool limitEachSubfolder, CleanUpPreferenceOverride cleanUpPreferenceOverride = null)
        {
            // limitEachSubfolder chooses the combined cleanup over the per-app cleanup; both act
            // on the staged copies before compression.
            if (limitEachSubfolder)
                await _logCleanupService.CleanupCombinedLogsBeforeSending(_archiveDirPath.Value, cleanUpPreferenceOverride);
            else
                await _logCleanupService.CleanupAppLogsBeforeSending(_archiveDirPath.Value, cleanUpPreferenceOverride);

            // Local time down to milliseconds, so each Build writes into its own timestamped
            // folder unless two start in the same millisecond.
            var timestamp = DateTime.Now.ToString("yyyyMMddHHmmss-fff");
            var archiveFilePath = Path.Combine(_toolbarDirectoriesProvider.LogsArchiveDirectory, timestamp, "logs.zip");
            _compressionService.CompressDirectory(_archiveDirPath.Value, archiveFilePath);
            return new LogArchive(archiveFilePath, _includedAppLogs.Values.ToReadOnlyArray());
        }

        public void Dispose()
        {
            Log.DebugFormat("Starting deleting logs archive directory: {0}.", _archiveDirPath);
            // Reading Value here also resolves the staging path if nothing was ever included.
            _fileSystem.DeleteDirectorySafe(_archiveDirPath.Value, true);
        }

        /// <summary>
        /// Returns true if at least one query's source directory existed and was copied.
        /// </summary>
        private bool CopyAccordingQueriesIfExists(List<LogQuery> logQueries, string directoryPath, string targetDirectory = null)
        {
            Log.Info("Gathering logs from '" + directoryPath + "'");
            var retVal = false;
            foreach (var query in logQueries)
            {
                Log.Info($"Processing query: '{query}'");
                string queryDir;
                // A null query path means the log directory itself; the LayoutsArchive query on
                // the toolbar log directory is redirected to the layouts archive directory.
                if (query.Path == null)
                {
                    Log.Info("Query path is null, packing '" + directoryPath + "'");
                    queryDir = directoryPath;
                }
                else if (directoryPath == _toolbarDirectoriesProvider.ToolbarLogDirectory && query.Path == "LayoutsArchive")
                {
                    Log.Info("Query path is '" + query.Path + "' and directory is '" + _toolbarDirectoriesProvider.ToolbarLogDirectory + "', packing '" + _toolbarDirectoriesProvider.LayoutsArchiveDirectory + "'");
                    queryDir = _toolbarDirectoriesProvider.LayoutsArchiveDirectory;
                }
                else
                {
                    queryDir = Path.Combine(directoryPath, query.Path);
                    Log.Info("Query path is '" + query.Path + "', packing '" + queryDir + "'");
                }

                // Target app and path Sub give app\Sub; a null target with Sub gives Sub; target
                // app with a null path stays app; both null lets AddDirectoryIfExist use the
                // source's own folder name.
                var newTarget = targetDirectory == null || query.Path == null
                    ? targetDirectory ?? query.Path
                    : Path.Combine(targetDirectory, query.Path);
                // The query's FileFilter becomes the search pattern, limiting which files are
                // copied.
                var success = AddDirectoryIfExist(queryDir, newTarget, query.FileFilter);
                retVal |= success;
            }

            return retVal;
        }

        /// <summary>
        /// Returns false without copying when the source is missing; otherwise copies it into the
        /// staging folder.
        /// </summary>
        private bool AddDirectoryIfExist(string directoryPath, string targetDirectory = null, string searchPattern = null)
        {
            if (!_fileSystem.DirectoryExists(directoryPath))
            {
                Log.DebugFormat("Directory doesn't exist and won't be copied to logs archive: {0}.", directoryPath);
                return false;
            }

            // A null target uses the source's leaf name, e.g. C:\x\Logs lands in <staging>\Logs.
            var directoryInArchive = Path.Combine(_archiveDirPath.Value, targetDirectory ?? new DirectoryInfo(directoryPath).Name);
            Log.DebugFormat("Copying directory '{0}' to logs archive '{1}'.", directoryPath, directoryInArchive);
            _fileSystem.CopyDirectory(directoryPath, directoryInArchive, true, true, CopyFilesExceptionHandler, searchPattern);
            return true;
        }

        /// <summary>
        /// Logs the file that failed to copy and returns true; the warning records that file as
        /// skipped.
        /// </summary>
        private bool CopyFilesExceptionHandler(string filePath, IOException exception)
        {
            Log.WarnFormat("Exception during copy file {0}, skipping it", exception, filePath);

            return true;
        }
    }
}
