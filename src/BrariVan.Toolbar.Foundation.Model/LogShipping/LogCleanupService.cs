/*
 * Trims and deletes log files on disk so that they stay within the age and size limits read from
 * the logging preferences. Cleanup maintains the running log folders and the archives. The two
 * CleanupXBeforeSending methods prepare a folder of collected logs before it is sent: they delete
 * old files and files with blocked extensions, shorten oversized files and cap the total size.
 * Every pass funnels its deletions through RemoveFiles, which also removes subdirectories left
 * empty. Each public entry point runs on the thread pool and reloads the preferences, falling back
 * to defaults when they cannot be read.
 */
namespace BrariVan.Toolbar.Foundation.Model.LogShipping
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using BrariVan.Toolbar.Foundation.Model.PreferencesService;
    using global::Common.Logging;
    using BrariVan.Toolbar.Foundation.IO;

    internal class LogCleanupService : ILogCleanupService
    {
        private const string LoggingPreferencesKey = "Toolbar/Logging";
        private const string AppLogsDirectoryName = "Logs";

        /// <summary>
        /// Layout archives use this fixed age limit instead of a preference value.
        /// </summary>
        private static TimeSpan _layoutsArchiveFilesLifeTime = TimeSpan.FromDays(15);
        private static readonly ILog Log = LogManager.GetLogger<LogCleanupService>();
        /// <summary>
        /// Matched case-insensitively against IFileInfo.Extension, which carries the leading dot as
        /// these entries do. Files with these extensions are deleted from folders prepared for
        /// sending.
        /// </summary>
        private static readonly HashSet<string> BlockedFileExtensions = new HashSet<string>(new[]
        {
            ".ANI", ".ASP", ".ASPX", ".BAT", ".BIN", ".BTM", ".CAB", ".CEO", ".CGI", ".CHM", ".CMD",
            ".COM", ".CPL", ".CUR", ".DLL", ".EMF", ".EML", ".EMZ", ".EXE", ".HTA", ".ICO", ".INF",
            ".INI", ".JOB", ".JS", ".JSE", ".LNK", ".MSI", ".MSP", ".OBJ", ".OCX", ".PHP", ".PIF",
            ".PL", ".PM", ".PNF", ".PNP", ".REG", ".SCR", ".SCT", ".SH", ".SHB", ".SHS", ".SMIL",
            ".SQL", ".URL", ".VBE", ".VBS", ".VBX", ".VOM", ".VXE", ".WAV", ".WBT", ".WMF", ".WSF",
            ".WSH", ".WMZ"
        }, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Files with these extensions are never shortened by CutBigFiles, because a partial file
        /// of this kind is not usable.
        /// </summary>
        private static readonly HashSet<string> NonCutFileExtensions = new HashSet<string>(new[]
        {
            ".EVTX"
        }, StringComparer.InvariantCultureIgnoreCase);

        private readonly IToolbarDirectoriesProvider _toolbarDirectoriesProvider;
        private readonly IFileSystem _fileSystem;
        /// <summary>
        /// A factory rather than an instance, so a fresh manager is obtained on every preferences
        /// read.
        /// </summary>
        private readonly Func<IPreferencesManager> _preferencesManagerFactory;

        public LogCleanupService(
            IToolbarDirectoriesProvider toolbarDirectoriesProvider,
            IFileSystem fileSystem,
            Func<IPreferencesManager> preferencesManagerFactory)
        {
            _toolbarDirectoriesProvider = toolbarDirectoriesProvider;
            _fileSystem = fileSystem;
            _preferencesManagerFactory = preferencesManagerFactory;
        }

        /// <summary>
        /// The order matters: oversized files are renamed aside first, then old files are deleted,
        /// and the per-subfolder size cap runs last on whatever remains. The archive folders get
        /// the same age and size treatment with their own limits.
        /// </summary>
        public async Task Cleanup()
        {
            await TaskHelper.RunOnThreadPool(async () =>
            {
                Log.DebugFormat("Cleanup directory {0}", _toolbarDirectoriesProvider.RootLogDirectory);

                var logPreferences = await GetLoggingPreferences();

                RolloutBigFiles(_toolbarDirectoriesProvider.RootLogDirectory, logPreferences.MaxLogFileSize);
                CleanupOldFiles(_toolbarDirectoriesProvider.RootLogDirectory, TimeSpan.FromDays(logPreferences.MaxLogFileAgeInDays));
                LimitMaxSizeOfSubFolders(_toolbarDirectoriesProvider.RootLogDirectory, logPreferences.MaxAppLogDirectorySize);

                CleanupOldFiles(_toolbarDirectoriesProvider.LogsArchiveDirectory, TimeSpan.FromDays(logPreferences.MaxLogArchiveFileAgeInDays));
                CleanupOldFiles(_toolbarDirectoriesProvider.LayoutsArchiveDirectory, _layoutsArchiveFilesLifeTime);
                LimitMaxSizeOfSubFolders(_toolbarDirectoriesProvider.LayoutsArchiveDirectory, logPreferences.MaxAppLogDirectorySize);
            });
        }

        /// <summary>
        /// Age filtering and removal of blocked extensions run before cutting, and cutting runs
        /// before both size caps, so the caps measure files after they have been shortened. The
        /// "Logs" subfolder is capped per subfolder first, then the whole directory is capped.
        /// </summary>
        public Task CleanupCombinedLogsBeforeSending(string directoryPath, CleanUpPreferenceOverride cleanUpPreferenceOverride = null)
        {
            return TaskHelper.RunOnThreadPool(async () =>
            {
                Log.DebugFormat("Cleanup combined log archive directory {0} before sending", directoryPath);

                var logPreferences = await GetLoggingPreferences();
                if (cleanUpPreferenceOverride != null)
                {
                    logPreferences = logPreferences.Override(cleanUpPreferenceOverride);
                }

                var logsArchiveInnerDirPath = Path.Combine(directoryPath, AppLogsDirectoryName);

                // Without an override, keepLatest is false and every file over the age limit is
                // deleted.
                CleanupOldFiles(directoryPath, TimeSpan.FromDays(logPreferences.MaxLogFileAgeInDays), cleanUpPreferenceOverride?.KeepLatestLog ?? false);
                RemoveFilesWithBlockedExtensions(directoryPath);
                CutBigFiles(directoryPath, logPreferences.MaxLogFileSize, logPreferences.LogFileCutSize);
                LimitMaxSizeOfSubFolders(logsArchiveInnerDirPath, logPreferences.MaxSizeOfAppLogsToSend);
                LimitMaxDirSize(directoryPath, logPreferences.MaxSizeOfLogsToSend);
            });
        }

        /// <summary>
        /// Same as the combined variant, but without cutting and without the per-subfolder cap.
        /// </summary>
        public Task CleanupAppLogsBeforeSending(string directoryPath, CleanUpPreferenceOverride cleanUpPreferenceOverride = null)
        {
            return TaskHelper.RunOnThreadPool(async () =>
            {
                Log.DebugFormat("Cleanup app log archive directory {0} before sending", directoryPath);

                var logPreferences = await GetLoggingPreferences();
                if (cleanUpPreferenceOverride != null)
                {
                    logPreferences = logPreferences.Override(cleanUpPreferenceOverride);
                }
                
                CleanupOldFiles(directoryPath, TimeSpan.FromDays(logPreferences.MaxLogFileAgeInDays), cleanUpPreferenceOverride?.KeepLatestLog ?? false);
                RemoveFilesWithBlockedExtensions(directoryPath);
                LimitMaxDirSize(directoryPath, logPreferences.MaxSizeOfLogsToSend);
            });
        }

        /// <summary>
        /// Returns LoggingPreferences.Default when the manager reports it is unavailable or when
        /// any step throws, so a cleanup pass never fails for lack of settings.
        /// </summary>
        private async Task<LoggingPreferences> GetLoggingPreferences()
        {
            try
            {
                var preferencesManager = _preferencesManagerFactory();

                if (!preferencesManager.IsAvailable)
                {
                    return LoggingPreferences.Default;
                }

                return await preferencesManager.GetValueAsync(LoggingPreferencesKey, LoggingPreferences.Default);
            }
            catch (Exception e)
            {
                Log.WarnFormat("Cannot get logging preferences from server", e);

                return LoggingPreferences.Default;
            }
        }

        private void RemoveFilesWithBlockedExtensions(string directoryPath)
        {
            Log.InfoFormat("Removing files with blocked extensions from directory '{0}'", directoryPath);

            // Files whose Extension is null are skipped rather than looked up.
            Func<IEnumerable<IFileInfo>, IEnumerable<IFileInfo>> filesFilter = fileInfos =>
                fileInfos.Where(fi => fi.Extension != null && BlockedFileExtensions.Contains(fi.Extension));

            CleanupDirectory(directoryPath, filesFilter);
        }

        /// <summary>
        /// Each directory returned is capped on its own, so the total across all of them can reach
        /// a multiple of maxSubdirectorySize.
        /// </summary>
        private void LimitMaxSizeOfSubFolders(string directoryPath, long maxSubdirectorySize)
        {
            Log.InfoFormat(
                "Limiting size of sub-directories in {0}. Max sub-directory size = {1}.",
                directoryPath,
                maxSubdirectorySize);

            var subDirectoryInfos = _fileSystem.GetDirectoryInfos(directoryPath);
            foreach (var directory in subDirectoryInfos)
            {
                LimitMaxDirSize(directory.FullName, maxSubdirectorySize);
            }
        }

        /// <summary>
        /// Files are walked newest first by last write time. Each file that still fits under the
        /// limit is added to the list, and all files not in the list are deleted. A file that does
        /// not fit does not stop the walk. Example with max 100 and sizes newest first of 40, 50,
        /// 30 and 5: the running totals are 40 and 90 (both listed), then 120 (too big, so
        /// deleted), then 95 (listed). The comparison is strict, so a total equal to the limit does
        /// not fit.
        /// </summary>
        private void LimitMaxDirSize(string directoryPath, long maxDirectorySize)
        {
            Log.InfoFormat("Removing oldest files to keep dir size < {0} in directory '{1}'", maxDirectorySize, directoryPath);

            var files = _fileSystem.GetFileInfos(directoryPath, true).ToArray();
            long size = 0;
            var filesToRemove = new List<IFileInfo>();

            foreach (var file in files.OrderByDescending(x => x.LastWriteTime.ToUniversalTime()))
            {
                var fileSize = file.Length;
                var potentialSize = size + fileSize;

                if (potentialSize < maxDirectorySize)
                {
                    size = potentialSize;
                    filesToRemove.Add(file);
                }
            }

            var filesToDelete = files.Except(filesToRemove);

            RemoveFiles(directoryPath, filesToDelete);
        }

        /// <summary>
        /// With keepLatest set, the newest over-age file in each name family is spared from
        /// deletion.
        /// </summary>
        private void CleanupOldFiles(string directoryPath, TimeSpan maxFileAge, bool keepLatest = false)
        {
            Log.InfoFormat("Removing files older than {0} from directory '{1}'.", maxFileAge, directoryPath);

            Func<IEnumerable<IFileInfo>, IEnumerable<IFileInfo>> filesFilter = fileInfos =>
            {
                var filesOlderThanThreshold = fileInfos.Where(fi => GetFileAge(fi) > maxFileAge);
                if (keepLatest)
                {
                    // Stripping dots, hyphens and digits groups numbered variants together. For
                    // example, "app.1.log" and "app-2.log" both become "applog". Within each
                    // group, the most recently created file is skipped.
                    filesOlderThanThreshold = filesOlderThanThreshold.GroupBy(s => Regex.Replace(s.Name, @"\.|-|\d", "")).SelectMany(infos => infos.OrderByDescending(info => info.CreationTime).Skip(1));
                }
                return filesOlderThanThreshold;
            };

            CleanupDirectory(directoryPath, filesFilter);
        }

        /// <summary>
        /// A missing directory is only logged, so callers can pass paths that may not exist.
        /// </summary>
        private void CleanupDirectory(string directoryPath, Func<IEnumerable<IFileInfo>, IEnumerable<IFileInfo>> filesFilter)
        {
            if (!_fileSystem.DirectoryExists(directoryPath))
            {
                Log.InfoFormat("Directory doesn't exist");
                return;
            }

            var filesInDirectory = _fileSystem.GetFileInfos(directoryPath, true);
            var filesToDelete = filesFilter(filesInDirectory);
            RemoveFiles(directoryPath, filesToDelete);
        }

        /// <summary>
        /// ToArray forces the lazy Select to run exactly once, before empty subdirectories are
        /// removed. Without it, the two Count calls would each repeat the deletions.
        /// </summary>
        private void RemoveFiles(string directoryPath, IEnumerable<IFileInfo> filesToDelete)
        {
            var result = filesToDelete.Select(x => _fileSystem.DeleteFileSafe(x.FullName));

            // Select never yields a bool[], so this always materializes the results.
            var results = result as bool[] ?? result.ToArray();

            _fileSystem.DeleteEmptySubdirectoriesSafe(directoryPath);

            Log.InfoFormat(
                "Log directory '{0}' is cleaned. Files deleted: {1}. Files failed to delete: {2}.",
                directoryPath,
                results.Count(x => x),
                results.Count(x => !x));
        }

        /// <summary>
        /// Renames each file over the size limit by appending ".1", replacing any existing ".1"
        /// file. For example, "app.log" becomes "app.log.1". Files already ending in ".1" are
        /// excluded, so they are never renamed again even when oversized. A failed rename is
        /// logged, and the loop continues.
        /// </summary>
        private void RolloutBigFiles(string directoryPath, long maxLogFileSize)
        {
            var bigFiles = _fileSystem
                .GetFileInfos(directoryPath, true)
                .Where(x => x.Length > maxLogFileSize)
                .Where(x => !x.FullName.EndsWith(".1"));

            foreach (var file in bigFiles)
            {
                Log.DebugFormat("File '{0}' size {1} bytes larger than {2} bytes, rolling it out", file.FullName, file.Length, maxLogFileSize);

                var newFileName = file.FullName + ".1";
                try
                {
                    if (_fileSystem.FileExists(newFileName))
                    {
                        _fileSystem.DeleteFileSafe(newFileName);
                    }

                    file.MoveTo(newFileName);
                }
                catch (Exception e)
                {
                    Log.WarnFormat("Exception while moving file '{0}' to '{1}'", e, file.FullName, newFileName);
                }
            }
        }

        /// <summary>
        /// Keeps only the last cutFileSize bytes of each oversized file by rewriting it in place,
        /// so the newest entries survive. If reading or writing throws, the file is deleted
        /// instead.
        /// </summary>
        private void CutBigFiles(string directoryPath, long maxLogFileSize, int cutFileSize)
        {
            Log.InfoFormat("Cutting big files in directory {0}, max log file size = {1}", directoryPath, maxLogFileSize);

            var bigFiles = _fileSystem
                .GetFileInfos(directoryPath, true)
                .Where(x => !NonCutFileExtensions.Contains(x.Extension))
                .Where(x => x.Length > maxLogFileSize);

            foreach (var file in bigFiles)
            {
                var fullName = file.FullName;
                Log.DebugFormat("'{0}' size {1} > {2} bytes, cutting", fullName, file.Length, maxLogFileSize);
                try
                {
                    var data = _fileSystem.ReadLastBytes(fullName, cutFileSize);
                    _fileSystem.WriteAllBytes(fullName, data);
                }
                catch (Exception e)
                {
                    Log.WarnFormat("Exception while cutting file '{0}' - removing", e, fullName);
                    _fileSystem.DeleteFileSafe(fullName);
                }
            }
        }

        /// <summary>
        /// Measures age from the last write, compared in UTC.
        /// </summary>
        private static TimeSpan GetFileAge(IFileInfo fileInfo)
        {
            return DateTime.UtcNow - fileInfo.LastWriteTime.ToUniversalTime();
        }
    }
}
