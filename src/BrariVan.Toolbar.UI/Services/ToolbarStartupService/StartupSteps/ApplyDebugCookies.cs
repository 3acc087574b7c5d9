using System.Net;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess;
using BrariVan.Toolbar.Foundation.Configuration;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.StartupSteps
{
    /// <summary>
    /// When a JSESSIONID is given on the command line (for debugging against a server session),
    /// puts it into the cookie store the HTTP clients share, for the toolbar server.
    /// </summary>
    internal sealed class ApplyDebugCookies : IStartupStep
    {
        private static readonly ILog Log = LogManager.GetLogger<ApplyDebugCookies>();
        private const string JSessionIdCookieName = "JSESSIONID";
        private readonly ICommandLineArguments _commandLineArguments;
        private readonly ICookieCache _cookieCache;

        public ApplyDebugCookies(ICommandLineArguments commandLineArguments, ICookieCache cookieCache)
        {
            _commandLineArguments = commandLineArguments;
            _cookieCache = cookieCache;
        }

        public string Description => "Apply debug cookies";

        public Task Perform(StartupContext startupContext)
        {
            var jSessionId = _commandLineArguments.JSessionId;
            if (!string.IsNullOrEmpty(jSessionId))
            {
                var serverUri = startupContext.ToolbarContext.Location.ToolbarServerUri;
                Log.WarnFormat("Applying debug cookie {0} for {1}", JSessionIdCookieName, serverUri);
                _cookieCache.Add(serverUri, new Cookie(JSessionIdCookieName, jSessionId, "/", serverUri.Host));
            }

            return Task.CompletedTask;
        }
    }
}
