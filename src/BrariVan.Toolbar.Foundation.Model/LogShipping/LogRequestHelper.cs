/*
 * Builds the lists of LogRequest values that say which logs to gather for the toolbar and for a
 * given app. Each request is keyed by an app key and carries LogQuery filters, and requests
 * sharing a key are combined with MergeLogRequest. Toolbar parts are chosen by flag, and some app
 * keys map to fixed request sets. Web apps add engine logs picked by browser engine type, with
 * Chromium logs narrowed by process id or app key.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto;
using System.Collections.Generic;
using System.Linq;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Configuration.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;

namespace BrariVan.Toolbar.Foundation.Model.LogShipping
{
    public static class LogRequestHelper
    {
        /// <summary>
        /// Maps each ToolbarLogParts flag to its queries under the TBNG request; for example,
        /// Toolbar yields three wildcard patterns. Static fields initialize in text order, so this
        /// map must stay above the public arrays whose initializers call GetToolbarLogRequest, or
        /// those calls would find it null.
        /// </summary>
        private static readonly Dictionary<ToolbarLogParts, LogQuery[]> ToolbarLogQueries = new Dictionary<ToolbarLogParts, LogQuery[]>
        {
            {ToolbarLogParts.IE, new[] {new LogQuery("IE", null)}},
            {ToolbarLogParts.WebView2, new[] {new LogQuery("WebView2", null)}},
            {ToolbarLogParts.Synapse, new[] {new LogQuery("Synapse", null)}},
            {ToolbarLogParts.Plexus, new[] {new LogQuery("Plexus", null)}},
            {ToolbarLogParts.MultiProcessHost, new[] {new LogQuery("MPHost", null)}},
            {ToolbarLogParts.WindowsEvents, new[] {new LogQuery(null, "*.evtx")}},
            {
                ToolbarLogParts.Toolbar,
                new[] {new LogQuery(null, "Toolbar*"), new LogQuery(null, "Routine*"), new LogQuery(null, "systeminfo*")}
            },
            {ToolbarLogParts.LayoutsArchive, new[] { new LogQuery("LayoutsArchive", null) } }
        };

        /// <summary>
        /// Fixed request sets are returned as shared array instances, so a caller that replaces an
        /// element changes it for every later caller.
        /// </summary>
        public static LogRequest[] PlexusLogRequest = new[]
        {GetToolbarLogRequest(ToolbarLogParts.Toolbar | ToolbarLogParts.Plexus), new LogRequest("PlexusBroker")};
        
        public static LogRequest[] PandoraLogRequest =
        {
            GetToolbarLogRequest(ToolbarLogParts.Toolbar | ToolbarLogParts.Plexus), new LogRequest("Pandora"),
            new LogRequest("PlexusBroker")
        };

        public static LogRequest[] MultiProcessHostLogRequest = new[]
            {GetToolbarLogRequest(ToolbarLogParts.Toolbar | ToolbarLogParts.MultiProcessHost)};

        public static LogRequest[] MagnetoWebLogRequest =
            {new LogRequest("MagnetoWeb"),GetToolbarLogRequest(ToolbarLogParts.Toolbar)};

        public static LogRequest[] IEEngineLogRequest =
            {GetToolbarLogRequest(ToolbarLogParts.Toolbar | ToolbarLogParts.IE)};
        public static LogRequest[] Webview2EngineLogRequest =
            { GetToolbarLogRequest(ToolbarLogParts.Toolbar | ToolbarLogParts.WebView2) };
        public static LogRequest[] SynapseLogRequest = new[] {GetToolbarLogRequest(ToolbarLogParts.Toolbar | ToolbarLogParts.Synapse)};

        /// <summary>
        /// App keys with a fixed request set. This must stay below the arrays it references, or it
        /// would capture null entries. The lookup is case-sensitive, so "MPHost" does not match
        /// "MPHOST".
        /// </summary>
        private static readonly Dictionary<string, LogRequest[]> WellKnownLogRequests = new Dictionary<string, LogRequest[]>
        {
            {"PlexusBroker", PlexusLogRequest},
            {"Pandora", PandoraLogRequest},
            {"MagnetoWeb", MagnetoWebLogRequest},
            {"LegacyIEHost", IEEngineLogRequest},
            {"IEHost", IEEngineLogRequest},
            {"MPHOST", MultiProcessHostLogRequest}
        };

        /// <summary>
        /// All returns a bare TBNG request with no queries. Otherwise the queries of each set flag
        /// are concatenated; for example, Toolbar | Plexus gives the three Toolbar patterns plus
        /// the Plexus query, ordered as Enum.GetValues lists the flags.
        /// </summary>
        public static LogRequest GetToolbarLogRequest(ToolbarLogParts toolbarLogParts = ToolbarLogParts.All)
        {
            if (toolbarLogParts == ToolbarLogParts.All)
            {
                return new LogRequest("TBNG");
            }
            return new LogRequest("TBNG", toolbarLogParts.GetFlags()
                .Cast<ToolbarLogParts>()
                .SelectMany(@enum => ToolbarLogQueries[@enum])
                .ToList());
        }

        /// <summary>
        /// Chromium yields the ChromiumHost request for the engine's version alias plus the Toolbar
        /// logs. Every other engine type returns the shared IE request set.
        /// </summary>
        public static LogRequest[] GetWebEngineLogRequest(BrowserEngineDescriptor browserEngineDescriptor)
        {
            if (browserEngineDescriptor.Type == BrowserEngineType.Chromium)
            {
                return new[]
                {
                    GetChromiumEngineLogs(browserEngineDescriptor.VersionAlias),
                    GetToolbarLogRequest(ToolbarLogParts.Toolbar)
                };
            }
            return IEEngineLogRequest;
        }

        /// <summary>
        /// A fixed set wins outright. Otherwise the result starts with the app's own request plus
        /// Toolbar logs, then adds engine logs for web apps and the bundle app's request for
        /// Magneto apps, each merged by app key.
        /// </summary>
        private static IEnumerable<LogRequest> GetAppCorrelatedLogsRequest(IToolbarApp app, int? processId = null)
        {
            if (WellKnownLogRequests.ContainsKey(app.AppKey))
            {
                return WellKnownLogRequests[app.AppKey];
            }

            // An array is an IList, so this uses the single-request Merge and keeps the IList type
            // that the later calls need.
            var logRequests = new[] { new LogRequest(app.AppKey) }.Merge(GetToolbarLogRequest(ToolbarLogParts.Toolbar));

            if (app is WebApp webApp)
            {
                var browserTechnologyEngine = webApp.WebAppDetails.BrowserTechnology.Engine;
                var appKey = app.AppKey;
                // The sequence overload of Merge returns a lazy IEnumerable, and ToList turns it
                // back into an IList so the single-request Merge below still applies.
                logRequests = logRequests.Merge(InternalWebAppCorrelatedLogsRequest(browserTechnologyEngine, processId, appKey))
                    .ToList();
            }

            // This is null for anything that is not a MagnetoApp, which skips the bundle merge.
            var bundleAppKey = (app as MagnetoApp)?.MagnetoAppLaunchDetails.BundleAppKey;

            if (bundleAppKey != null)
            {
                logRequests = logRequests.Merge(new LogRequest(bundleAppKey));
            }

            return logRequests;
        }

        /// <summary>
        /// Same shape as the web branch of GetAppCorrelatedLogsRequest, but without the fixed-set
        /// lookup, and a process id can narrow the Chromium query.
        /// </summary>
        public static IEnumerable<LogRequest> GetWebAppCorrelatedLogRequest(BrowserEngineDescriptor browserTechnologyEngine,
            int? processId, string appKey)
        {
            return new List<LogRequest>
            {
                new LogRequest(appKey),
                GetToolbarLogRequest(ToolbarLogParts.Toolbar)
            }.Merge(InternalWebAppCorrelatedLogsRequest(browserTechnologyEngine, processId, appKey));
        }

        /// <summary>
        /// Returns the fixed set if the key has one, and otherwise the app's own request merged
        /// with the Toolbar logs.
        /// </summary>
        public static IEnumerable<LogRequest> GetAppLogRequest(string appKey)
        {
            if (WellKnownLogRequests.ContainsKey(appKey))
            {
                return WellKnownLogRequests[appKey];
            }
            return new[] { new LogRequest(appKey) }.Merge(GetToolbarLogRequest(ToolbarLogParts.Toolbar));
        }

        /// <summary>
        /// No process id is passed on, so Chromium web apps match their files by app key.
        /// </summary>
        public static IEnumerable<LogRequest> GetAppLogRequest(IToolbarApp app)
        {
            if (WellKnownLogRequests.ContainsKey(app.AppKey))
            {
                return WellKnownLogRequests[app.AppKey];
            }

            return GetAppCorrelatedLogsRequest(app);
        }

        /// <summary>
        /// With engineLogsOnly, the version is paired with the ChromiumHost* and SharedConsole*
        /// patterns. Otherwise a single query carries only the version.
        /// </summary>
        private static LogRequest GetChromiumEngineLogs(string version, bool engineLogsOnly = false)
        {
            var queries = new List<LogQuery>();
            if (engineLogsOnly)
            {
                queries.Add(new LogQuery(version, "ChromiumHost*"));
                queries.Add(new LogQuery(version, "SharedConsole*"));
            }
            else if (!queries.Any())
            {
                queries.Add(new LogQuery(version, null));
            }
            
            return new LogRequest("ChromiumHost", queries);
        }

        /// <summary>
        /// The process id takes priority: 4120 gives the pattern *4120*, and without an id the app
        /// key "Mail" gives *Mail*.
        /// </summary>
        private static LogRequest GetChromiumAppLogs(string version, string appKey, int? processId)
        {
            return new LogRequest("ChromiumHost",
                processId.HasValue ? new LogQuery(version, $"*{processId}*") : new LogQuery(version, $"*{appKey}*"));
        }

        /// <summary>
        /// For Chromium, the engine patterns and the app pattern are combined into one ChromiumHost
        /// request. WebView2 and any other type return shared fixed sets.
        /// </summary>
        private static IEnumerable<LogRequest> InternalWebAppCorrelatedLogsRequest(BrowserEngineDescriptor browserTechnologyEngine, int? processId, string appKey)
        {
            if (browserTechnologyEngine.Type == BrowserEngineType.Chromium)
            {
                var logRequest = GetChromiumEngineLogs(browserTechnologyEngine.VersionAlias, engineLogsOnly: true)
                    .MergeLogRequest(GetChromiumAppLogs(browserTechnologyEngine.VersionAlias, appKey, processId));
                return new[] { logRequest };
            }
            if (browserTechnologyEngine.Type == BrowserEngineType.WebView2)
            {
                return Webview2EngineLogRequest;
            }
            return IEEngineLogRequest;
        }

        /// <summary>
        /// Appends the new requests to a copy, then collapses requests that share an AppKey. The
        /// result is deferred, so the grouping runs again each time it is enumerated.
        /// </summary>
        public static IEnumerable<LogRequest> Merge(this IList<LogRequest> logRequests, IEnumerable<LogRequest> logRequestsToMerge)
        {
            var originRequests = logRequests.ToList();
            originRequests.AddRange(logRequestsToMerge);

            return originRequests.Normalize();
        }

        /// <summary>
        /// Groups keep the order in which each AppKey first appears, and each group is folded left
        /// to right; for example, A1, B, A2 becomes (A1 merged with A2), then B.
        /// </summary>
        public static IEnumerable<LogRequest> Normalize(this IEnumerable<LogRequest> logRequests)
        {
            return logRequests
                .GroupBy(request => request.AppKey)
                .Select(grouping => grouping.Aggregate((r1, r2) => r1.MergeLogRequest(r2)));
        }

        /// <summary>
        /// Returns a new list and leaves the input untouched. Only the first request with a
        /// matching AppKey is merged, using ordinal string comparison.
        /// </summary>
        public static IList<LogRequest> Merge(this IList<LogRequest> logRequests, LogRequest logRequestToMerge)
        {
            var dstLogRequests = new List<LogRequest>(logRequests);
            var existingRequest = logRequests.FirstOrDefault(request => request.AppKey == logRequestToMerge.AppKey);
            
            if (existingRequest == null)
            {
                dstLogRequests.Add(logRequestToMerge);
            }
            else
            {
                var mergedRequest = existingRequest.MergeLogRequest(logRequestToMerge);
                // The merged request moves to the end, so merging an A request into [A, B] gives
                // [B, merged A].
                dstLogRequests.Remove(existingRequest);
                dstLogRequests.Add(mergedRequest);
            }

            return dstLogRequests;
        }

        /// <summary>
        /// Yields every declared value whose bits are all set in input, tested with HasFlag, in the
        /// order Enum.GetValues returns them.
        /// </summary>
        private static IEnumerable<System.Enum> GetFlags(this System.Enum input)
        {
            foreach (System.Enum value in System.Enum.GetValues(input.GetType()))
                if (input.HasFlag(value))
                    yield return value;
        }
    }
}
