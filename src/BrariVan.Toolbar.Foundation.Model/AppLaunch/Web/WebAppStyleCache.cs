using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Model.PreferencesService;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web
{
    /// <summary>
    /// Reads the preference once and keeps an app-key to web entry point key map (the Magneto
    /// browser window style a web app opens in, one of MagnetoWebConstants' keys), with app keys
    /// compared case-insensitively, as the SAML cookie domain cache beside it does.
    /// </summary>
    internal sealed class WebAppStyleCache : IWebAppStyleCache
    {
        private const string ApplicationToWebEntryPointSettingPath = "Toolbar/Magneto/Web/ApplicationToWebEntryPoint";

        private static readonly ILog Log = LogManager.GetLogger<WebAppStyleCache>();

        private readonly Lazy<Task<Dictionary<string, string>>> _applicationToEntryPoint;

        public WebAppStyleCache(Lazy<IPreferencesManager> preferenceManagerLazy)
        {
            // Read at most once; on failure an empty map is kept, so every app gets its default
            // entry point.
            _applicationToEntryPoint = new Lazy<Task<Dictionary<string, string>>>(async () =>
            {
                try
                {
                    var configuration = await preferenceManagerLazy.Value.GetValueAsync(ApplicationToWebEntryPointSettingPath, new ApplicationToWebEntryPointDto()).ConfigureAwait(false);

                    var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    // The last entry of an app key wins.
                    foreach (var item in configuration.WebEntryPointConfigItem)
                    {
                        result[item.AppKey] = item.EntryPointKey;
                    }

                    return result;
                }
                catch (Exception ex)
                {
                    Log.Error($"Failed to read {ApplicationToWebEntryPointSettingPath} preference", ex);
                    return new Dictionary<string, string>();
                }
            });
        }

        public Task InitializeAsync() => _applicationToEntryPoint.Value;

        /// <summary>
        /// Never blocks: before the preference is loaded, or for an unknown key, it returns false
        /// and a null key, which leaves the app its calculated entry point.
        /// </summary>
        public bool TryGetWebApplicationEntryPointKey(string applicationKey, out string webAppEntryPointKey)
        {
            webAppEntryPointKey = null;
            var task = _applicationToEntryPoint.Value;
            if (!task.IsCompleted)
            {
                Log.Error("ApplicationToWebEntryPoint preference is not loaded yet. Service should be initialized before checking.");
                return false;
            }

            return applicationKey != null && task.Result.TryGetValue(applicationKey, out webAppEntryPointKey);
        }

        private sealed class ApplicationToWebEntryPointDto
        {
            public List<WebEntryPointConfigItemDto> WebEntryPointConfigItem { get; } = new List<WebEntryPointConfigItemDto>();
        }

        private sealed class WebEntryPointConfigItemDto
        {
            public string AppKey { get; set; }
            public string EntryPointKey { get; set; }
        }
    }
}
