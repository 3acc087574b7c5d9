/*
 * Holds the app versions and aliases that the current toolbar manifest enforces; Initialize fills
 * them once and the other methods then query them by app key. Initialize writes three structures:
 * the set of enforced app keys, a map from (app key, alias) to version, and a reverse map from
 * (app key, version) to the aliases pointing at that version. In the first map a null alias holds
 * the app's active version. The query methods only read these structures, so Initialize must run
 * first or every query reports nothing enforced.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Common.Logging;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.Foundation.Model.Packages
{
    [ManualRegistration]
    internal sealed class EnforcedPackageVersionProvider : IEnforcedPackageVersionProvider
    {
        private static readonly ILog Log = LogManager.GetLogger<EnforcedPackageVersionProvider>();

        private readonly IToolbarContext _toolbarContext;

        private readonly ConcurrentDictionary<EnforcedVersionKey, string> _enforcedVersions = new ConcurrentDictionary<EnforcedVersionKey, string>();
        private readonly ConcurrentDictionary<EnforcedAliasesKey, List<string>> _enforcedAliases = new ConcurrentDictionary<EnforcedAliasesKey, List<string>>();
        /// <summary>
        /// Only this set compares app keys ignoring case; the two dictionaries key on Tuple
        /// equality, which matches app keys exactly.
        /// </summary>
        private readonly HashSet<string> _enforcedApps = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);

        public EnforcedPackageVersionProvider(IToolbarContext toolbarContext)
        {
            _toolbarContext = toolbarContext;
        }

        public void Initialize()
        {
            // A missing manifest yields an empty map, so nothing is enforced and the log line
            // reports 0 apps.
            var appKeyToVersionMap = _toolbarContext.CurrentManifest?.AppKeyToVersionMap ?? new Dictionary<string, AutoUpdateService.IToolbarComponentVersionDto>();
            Log.InfoFormat("Applying enforced versions for {0} apps: {1}", appKeyToVersionMap.Keys.Count, string.Join(", ", appKeyToVersionMap.Keys));

            foreach (var appKeyToVersionMapping in appKeyToVersionMap)
            {
                var appKey = appKeyToVersionMapping.Key;
                _enforcedApps.Add(appKey);
                var activeVersion = appKeyToVersionMapping.Value.ActiveVersion;

                var noAliasKey = new EnforcedVersionKey(appKey, null);
                _enforcedVersions[noAliasKey] = activeVersion;

                foreach (var aliasToVersionMapping in appKeyToVersionMapping.Value.AliasToVersionMap)
                {
                    var aliasKey = aliasToVersionMapping.Key;
                    var version = aliasToVersionMapping.Value;
                    var key = new EnforcedVersionKey(appKey, aliasKey);
                    _enforcedVersions[key] = version;

                    // The reverse map is keyed by version, so aliases pointing at the same version
                    // share one list; for example beta→2.0 and qa→2.0 give (app, 2.0) → [beta,
                    // qa].
                    var aliasesKey = new EnforcedAliasesKey(appKey, version);
                    if (!_enforcedAliases.TryGetValue(aliasesKey, out var aliases))
                    {
                        aliases = new List<string>();
                        _enforcedAliases[aliasesKey] = aliases;
                    }
                    aliases.Add(aliasKey);
                }
            }
        }

        public bool Enforced(string appKey)
        {
            return _enforcedApps.Contains(appKey);
        }

        public string GetEnforcedVersion(string appKey)
        {
            return TryGetEnforcedPackageVersion(appKey, null, out var version)
                ? version
                : null;
        }

        /// <summary>
        /// Yields first the aliases the manifest points at this exact version, then those of the
        /// caller's aliases that are not mapped to any enforced version. Example: with beta→2.0
        /// enforced, GetEnforcedAliases(app, 2.0, [Beta, dev]) yields beta and then dev, while Beta
        /// is dropped because alias lookups are lowercased.
        /// </summary>
        public IEnumerable<string> GetEnforcedAliases(string appKey, string version, IEnumerable<string> aliases)
        {
            if (TryGetEnforcedAliases(appKey, version, out var enforcedAliases))
            {
                foreach (var alias in enforcedAliases)
                {
                    yield return alias;
                }
            }

            if (aliases != null && aliases.Any())
            {
                foreach (var alias in aliases)
                {
                    if (!TryGetEnforcedPackageVersion(appKey, alias, out _))
                    {
                        yield return alias;
                    }
                }
            }
        }

        /// <summary>
        /// Lists only versions that some alias points at, so an app's active version appears only
        /// if an alias also maps to it. App keys here match ignoring case under the current
        /// culture.
        /// </summary>
        public IEnumerable<string> GetEnforcedVersions(string appKey)
        {
            return _enforcedAliases.Where(pair => string.Compare(pair.Key.Item1, appKey, StringComparison.CurrentCultureIgnoreCase) == 0)
                .Select(pair => pair.Key.Item2)
                .Distinct();
        }

        private bool TryGetEnforcedPackageVersion(string appKey, string alias, out string version)
        {
            var key = new EnforcedVersionKey(appKey, alias);
            return _enforcedVersions.TryGetValue(key, out version);
        }

        private bool TryGetEnforcedAliases(string appKey, string version, out List<string> aliases)
        {
            var key = new EnforcedAliasesKey(appKey, version);
            return _enforcedAliases.TryGetValue(key, out aliases);
        }

        private sealed class EnforcedVersionKey : Tuple<string, string>
        {
            /// <summary>
            /// Lowercasing the alias makes alias lookups case-insensitive; a null alias stays null
            /// and marks the entry that holds the app's active version.
            /// </summary>
            public EnforcedVersionKey(string appKey, string alias) : base(appKey, alias?.ToLower())
            {
            }
        }

        private sealed class EnforcedAliasesKey : Tuple<string, string>
        {
            public EnforcedAliasesKey(string appKey, string version) : base(appKey, version)
            {
            }
        }
    }
}
