/*
 * Parses the apps location override command-line argument into a map from app key to
 * AppLocationOverrideDto, and answers lookups against that map. The map is built lazily under a
 * lock on the first GetOverride call and reused afterwards, so the argument is read only once. The
 * argument holds entries separated by AppsSplitter. Each entry names an app key and may add a
 * distribution path and a command line, which are cut off from the end of the entry in order of
 * their position.
 */
namespace BrariVan.Toolbar.Foundation.Model.Packages.E2ESupport
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using BrariVan.Toolbar.Foundation.Configuration;
    using BrariVan.Toolbar.Foundation.Extensions;

    using global::Common.Logging;

    [ManualRegistrationAttribute]
    public class AppsLocationOverrideService : IAppsLocationOverrideService
    {
        private readonly ICommandLineArguments _commandLineArguments;

        /// <summary>
        /// Null until the first GetOverride. Once built it holds one entry per app key, and a later
        /// entry for the same key replaces an earlier one.
        /// </summary>
        private Dictionary<string, AppLocationOverrideDto> _appKeyToLocationOverrideMap;

        private readonly object _locationOverrideMapAccess = new object();

        private static readonly ILog Log = LogManager.GetLogger<AppsLocationOverrideService>();

        private static readonly string[] AppsSplitter = { ";$$$;" };

        private const string AppMarketAppKeyParameter = "AppMarketAppKey=";

        private const string DistribPathParameter = "distrib-path=";

        private const string CommandLineParameter = "command-line=";

        public AppsLocationOverrideService(ICommandLineArguments commandLineArguments)
        {
            if (commandLineArguments == null)
            {
                throw new ArgumentNullException("commandLineArguments");
            }

            _commandLineArguments = commandLineArguments;
        }

        public AppLocationOverrideDto GetOverride(string appKey)
        {
            lock (_locationOverrideMapAccess)
            {
                // Only the first caller builds the map; other callers wait on the lock and then
                // find it filled.
                if (_appKeyToLocationOverrideMap == null)
                {
                    BuildLocationOverrideMapNoLock();
                }
            }

            // Looks up appKey with null as the fallback value, so an app without an override gets
            // null.
            var locationOverride = _appKeyToLocationOverrideMap.GetValueOrPredefined(appKey, null);
            if (locationOverride != null)
            {
                Log.Info("Location override found for: " + locationOverride.AppKey +
                                           ". Will be started from: " + locationOverride.Path + " with parameters: " +
                                           locationOverride.AppCmdLine + ".");
            }

            return locationOverride;
        }

        private void BuildLocationOverrideMapNoLock()
        {
            Log.Info("Building Apps Location Override Map...");
            _appKeyToLocationOverrideMap = new Dictionary<string, AppLocationOverrideDto>();

            string appsLocationOverride = _commandLineArguments.AppsLocationOverride;
            // A missing argument leaves the map empty but non-null, so later calls skip the build.
            if (appsLocationOverride == null)
            {
                return;
            }

            string[] locationOverrideStrings = appsLocationOverride.Split(AppsSplitter, StringSplitOptions.None);
            foreach (string appOverride in locationOverrideStrings)
            {
                string appOverrideCopy = appOverride;
                int appMarketAppKeyIndex = appOverrideCopy.IndexOf(AppMarketAppKeyParameter, StringComparison.InvariantCulture);
                int distribPathIndex = appOverrideCopy.IndexOf(DistribPathParameter, StringComparison.InvariantCulture);
                int commandLineIndex = appOverrideCopy.IndexOf(CommandLineParameter, StringComparison.InvariantCulture);

                // An entry without the app key marker cannot be keyed and is dropped.
                if (appMarketAppKeyIndex < 0)
                {
                    continue;
                }

                // Sorting by index, highest first, lets each value be cut from the end of the
                // entry. After a value is taken, the string is truncated before its marker, so the
                // earlier markers keep their original indexes. For
                // "AppMarketAppKey=app1,distrib-path=C:\x,command-line=-v" the command line "-v"
                // is taken first, then the path "C:\x", then the key "app1".
                var parameters = new[]
                {
                    new { Name = AppMarketAppKeyParameter, Index = appMarketAppKeyIndex },
                    new { Name = DistribPathParameter, Index = distribPathIndex },
                    new { Name = CommandLineParameter, Index = commandLineIndex }
                }
                .OrderByDescending(p => p.Index)
                .ToArray();

                var locationOverride = new AppLocationOverrideDto();

                foreach (var parameter in parameters)
                {
                    // A missing marker has index -1, so it sorts last and contributes no value;
                    // its flag is left false.
                    if (parameter.Index == -1)
                    {
                        switch (parameter.Name)
                        {
                            case DistribPathParameter:
                                locationOverride.HasPath = false;
                                break;
                            case CommandLineParameter:
                                locationOverride.HasCmdLine = false;
                                break;
                        }

                        continue;
                    }

                    // A value runs to the end of whatever remains of the entry, so a command line
                    // may itself contain commas or spaces.
                    string paramValue = GetParameterFromTheEndAndTruncate(parameter.Index, parameter.Name,
                        ref appOverrideCopy);

                    switch (parameter.Name)
                    {
                        case AppMarketAppKeyParameter:
                            locationOverride.AppKey = paramValue;
                            break;
                        case DistribPathParameter:
                            locationOverride.HasPath = true;
                            locationOverride.Path = paramValue;
                            break;
                        case CommandLineParameter:
                            locationOverride.HasCmdLine = true;
                            locationOverride.AppCmdLine = paramValue;
                            break;
                    }
                }
                _appKeyToLocationOverrideMap[locationOverride.AppKey] = locationOverride;
            }

            Log.Info("Found overrides for the following appKeys: [" +
                                     string.Join(";", _appKeyToLocationOverrideMap.Values) + "]");
        }

        private static string GetParameterFromTheEndAndTruncate(int parameterIndex, string parameterName,
            ref string appOverride)
        {
            // The value starts right after the marker. The entry is then cut at the marker, and
            // trailing whitespace (TrimEnd with an empty array) and trailing commas are removed.
            // For example, "AppMarketAppKey=a, distrib-path=p" becomes "AppMarketAppKey=a" and "p"
            // is returned.
            int start = parameterIndex + parameterName.Length;
            string param = appOverride.Substring(start, appOverride.Length - start);
            appOverride = appOverride.Substring(0, parameterIndex).TrimEnd(new char[] {})
                .TrimEnd(',');
            return param;
        }
    }
}
