/*
 * Lists the archived versions of one layout for the signed-in user. GetVersions finds the user's
 * archive folder and reads every Layout_*.json file in it concurrently. It keeps the files whose
 * stored preferences contain the requested layout, newest first. Each file goes through
 * TryParseArchiveFile, which deserializes the preferences envelope, parses its Data string as
 * JSON, picks the PerWindow entry for the layout id and converts it with LayoutJsonParser. A
 * missing login, a missing folder or a listing failure yields an empty result, and a bad file is
 * skipped instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.DataAccess.Http.UserPreferencesService;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BrariVan.Toolbar.Foundation.Model.LayoutService.History
{
    [ManualRegistration]
    internal class LayoutArchiveReader : ILayoutArchiveReader
    {
        private static readonly ILog Log = LogManager.GetLogger<LayoutArchiveReader>();

        private const string ArchiveFileSearchPattern = "Layout_*.json";
        private const string PerWindowPathTemplate = "PerWindow.{0}";

        private readonly IToolbarDirectoriesProvider _toolbarDirectoriesProvider;
        private readonly IToolbarContext _toolbarContext;

        public LayoutArchiveReader(IToolbarDirectoriesProvider toolbarDirectoriesProvider, IToolbarContext toolbarContext)
        {
            _toolbarDirectoriesProvider = toolbarDirectoriesProvider;
            _toolbarContext = toolbarContext;
        }

        public async Task<IEnumerable<LayoutArchiveVersionDto>> GetVersions(UiKey layoutId)
        {
            var userLogin = _toolbarContext.Session?.UserLogin;
            if (string.IsNullOrEmpty(userLogin))
            {
                Log.Warn("Cannot read layout archive - toolbar is not authenticated");
                return Array.Empty<LayoutArchiveVersionDto>();
            }

            var userArchiveDirectory = GetUserArchiveDirectory(userLogin);
            if (!Directory.Exists(userArchiveDirectory))
            {
                Log.Info($"Layout archive directory '{userArchiveDirectory}' does not exist - no history available");
                return Array.Empty<LayoutArchiveVersionDto>();
            }

            IReadOnlyList<string> archiveFiles;
            try
            {
                archiveFiles = Directory.GetFiles(userArchiveDirectory, ArchiveFileSearchPattern);
            }
            catch (Exception ex)
            {
                Log.Error($"Failed to list layout archive files in '{userArchiveDirectory}'", ex);
                return Array.Empty<LayoutArchiveVersionDto>();
            }

            // Task.WhenAll keeps the files' order, but the final order is set afterwards by
            // timestamp. A failed file is already null here, not an exception.
            var parsedVersions = await Task.WhenAll(archiveFiles.Select(filePath => TryParseArchiveFile(filePath, layoutId))).ConfigureAwait(false);

            // Entries without a timestamp sort as MinValue and so end up last. Entries with equal
            // timestamps keep the listing order, since the sort is stable.
            return parsedVersions
                .Where(v => v != null)
                .OrderByDescending(v => v.Timestamp ?? DateTimeOffset.MinValue)
                .ToList();
        }

        private string GetUserArchiveDirectory(string userName)
        {
            return _toolbarDirectoriesProvider.GetLayoutArchiveDirectory(userName);
        }

        private async Task<LayoutArchiveVersionDto> TryParseArchiveFile(string filePath, UiKey layoutId)
        {
            try
            {
                var fileContent = await Task.Run(() => File.ReadAllText(filePath)).ConfigureAwait(false);

                // Data holds the preferences as a JSON string of its own, so it needs a second
                // parse after the envelope.
                var preferencesStorage = JsonConvert.DeserializeObject<PreferencesStorage>(fileContent);
                if (preferencesStorage?.Data == null)
                    return null;

                var dataJson = JObject.Parse(preferencesStorage.Data);
                // The layout id is formatted into a path such as PerWindow.<id>, which selects
                // property <id> under the PerWindow object. A file without that entry is skipped.
                var layoutToken = dataJson.SelectToken(string.Format(PerWindowPathTemplate, layoutId));
                if (layoutToken == null)
                    return null;

                var layoutDto = LayoutJsonParser.ParseLayout(layoutId, layoutToken, false);

                // Suffix comes from the file name and Timestamp from the envelope. The raw token
                // is kept as compact JSON beside the parsed layout.
                return new LayoutArchiveVersionDto
                {
                    Suffix = ExtractSuffix(filePath),
                    Timestamp = preferencesStorage.Timestamp,
                    Layout = layoutDto,
                    RawLayoutData = layoutToken.ToString(Formatting.None)
                };
            }
            catch (Exception ex)
            {
                Log.Error($"Failed to parse layout archive file '{filePath}'", ex);
                return null;
            }
        }

        private static string ExtractSuffix(string filePath)
        {
            var fileName = Path.GetFileNameWithoutExtension(filePath);
            // Every occurrence of "Layout_" is removed, not only the prefix: Layout_backup.json
            // gives backup, and Layout_a_Layout_b.json gives a_b.
            return (fileName ?? string.Empty).Replace("Layout_", string.Empty);
        }
    }
}
