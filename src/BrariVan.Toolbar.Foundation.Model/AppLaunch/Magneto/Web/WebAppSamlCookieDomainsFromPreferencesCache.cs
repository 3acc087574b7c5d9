/*
 * Loads, once and on demand, a map from application key to SAML cookie domains out of one
 * preference setting, then answers lookups from it. InitializeAsync starts the load and returns
 * its task. GetSamlDomains never waits and returns an empty list until the load has finished. A
 * load failure is logged and cached as an empty map, so it is not retried.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Model.PreferencesService;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Web
{
    internal class WebAppSamlCookieDomainsFromPreferencesCache : IWebAppSamlCookieDomainsFromPreferencesCache
    {
        private const string ApplicationToSamlCookieDomainsSettingPath = "Toolbar/Magneto/Web/ApplicationToSamlCookieDomains";

        private static readonly ILog Log = LogManager.GetLogger<WebAppSamlCookieDomainsFromPreferencesCache>();

        /// <summary>
        /// Lazy wraps the task so the preference read starts on first access and at most once.
        /// Every later caller shares the same task and its result, including the empty map kept
        /// after a failure.
        /// </summary>
        private readonly Lazy<Task<Dictionary<string, List<string>>>> _applicationToSamlCookieDomains;

        public WebAppSamlCookieDomainsFromPreferencesCache(Lazy<IPreferencesManager> preferenceManagerLazy)
        {
            _applicationToSamlCookieDomains = new Lazy<Task<Dictionary<string, List<string>>>>(async () =>
            {
                try
                {
                    // An empty DTO is passed as the default value for the setting.
                    var applicationToSamlCookieDomainsConfiguration = await preferenceManagerLazy.Value.GetValueAsync(ApplicationToSamlCookieDomainsSettingPath, new ApplicationToSamlCookieDomainsDto()).ConfigureAwait(false);

                    // Keys are compared without regard to case, so items for "AppA" and "appa" are
                    // merged into one list. Domains are appended in configuration order, and
                    // duplicates are kept.
                    var result = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
                    foreach (var item in applicationToSamlCookieDomainsConfiguration.SamlCookieConfigItem)
                    {
                        if (!result.TryGetValue(item.AppKey, out var domains))
                        {
                            domains = new List<string>();
                            result[item.AppKey] = domains;
                        }
                        domains.Add(item.Domain);
                    }

                    return result;
                }
                catch (Exception ex)
                {
                    Log.Error($"Failed to read {ApplicationToSamlCookieDomainsSettingPath} preference", ex);
                    // The fallback map has no entries, so every later GetSamlDomains call returns
                    // an empty list.
                    return new Dictionary<string, List<string>>();
                }
            });
        }

        /// <summary>
        /// Callers await this before lookups. The first call starts the load, and later calls
        /// return the same task.
        /// </summary>
        public Task InitializeAsync() => _applicationToSamlCookieDomains.Value;

        /// <summary>
        /// Checks whether the load has completed instead of blocking. Before that it logs an error
        /// and returns a new empty list. Afterwards Result returns at once, and an unknown key also
        /// gives a new empty list.
        /// </summary>
        public List<string> GetSamlDomains(string appKey)
        {
            var task = _applicationToSamlCookieDomains.Value;
            if (!task.IsCompleted)
            {
                Log.Error("ApplicationToSamlCookieDomains preference is not loaded yet. Service should be initialized before checking.");
                return new List<string>();
            }

            return task.Result.TryGetValue(appKey, out var domains) ? domains : new List<string>();
        }

        private sealed class ApplicationToSamlCookieDomainsDto
        {
            /// <summary>
            /// Getter-only and initialised empty, so the default value passed at load time yields a
            /// map with no entries.
            /// </summary>
            public List<SamlCookieConfigItemDto> SamlCookieConfigItem { get; } = new List<SamlCookieConfigItemDto>();
        }

        private sealed class SamlCookieConfigItemDto
        {
            public string AppKey { get; set; }
            public string Domain { get; set; }
        }
    }
}
