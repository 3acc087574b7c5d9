using System.Collections.Generic;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Model.LogShipping;

namespace BrariVan.Toolbar.WebApps
{
    /// <summary>
    /// The logs that a browser host crash report asks for: the host's own log, and with a crashed
    /// app also that app's log.
    /// </summary>
    internal static class LogRequestHelper
    {
        public static IEnumerable<LogRequest> GetWebEngineLogRequest(BrowserEngineDescriptor engineDescriptor)
        {
            return new[] { new LogRequest(WebBrowserHostAppKeyMapper.GetHostAppKey(engineDescriptor.Type, false)) };
        }

        public static IEnumerable<LogRequest> GetWebAppCorrelatedLogRequest(BrowserEngineDescriptor engineDescriptor, int processId, string appKey)
        {
            var requests = new List<LogRequest>(GetWebEngineLogRequest(engineDescriptor));
            if (!string.IsNullOrEmpty(appKey))
            {
                requests.Add(new LogRequest(appKey));
            }

            return requests;
        }
    }
}
