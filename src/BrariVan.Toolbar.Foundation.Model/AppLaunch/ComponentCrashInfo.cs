/*
 * Data holder describing a crashed component: process, app key, optional exit code, reason,
 * version, context and related log requests.
 */
using System.Collections.Generic;
using System.Linq;
using BrariVan.Toolbar.Foundation.Model.LogShipping;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
    public class ComponentCrashInfo
    {
        public string ProcessName { get; set; }

        public string AppKey { get; set; }

        public int? ExitCode { get; set; }

        public string Reason { get; set; }

        public string Version { get; set; }

        public string Context { get; set; }

        /// <summary>
        /// Starts empty rather than null, so readers can enumerate it without a null check.
        /// </summary>
        public IEnumerable<LogRequest> LogRequests { get; set; } = Enumerable.Empty<LogRequest>();
    }
}
