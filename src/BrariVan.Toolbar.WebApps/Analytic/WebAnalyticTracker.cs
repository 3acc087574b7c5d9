/*
 * Forwards analytic signals from web browsers to two backends: raw event strings, API usage and
 * RAM reports go to the autopush client's publish queue, while popup launches and closes go to the
 * MIS client. API usage is published only for the "JSAPI" object and only when the feature flag is
 * on, with false passed as the flag's fallback value. A RAM report is dropped when its type string
 * does not parse or parses to Unknown, and errors while building that event are logged rather than
 * thrown. The class holds no state beyond the injected clients and its logger.
 */
using Common.Logging;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.RamUsage;
using BrariVan.Toolbar.DataAccess.Analytic.MISService;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.WebBrowsers.Contracts;
using BrariVan.Toolbar.WebBrowsers.Contracts.Analytic;
using System;

namespace BrariVan.Toolbar.WebApps.Analytic
{
    internal class WebAnalyticTracker : IAnalyticTrackerCallback
    {
		private readonly IAutopushAnalyticServiceClient _autopushAnalyticServiceClient;
		private readonly IMISServiceClient _misServiceClient;
        private readonly IFeatureFlagManager _featureFlagManager;
		private ILog Log = LogManager.GetLogger<WebAnalyticTracker>();

		public WebAnalyticTracker(IAutopushAnalyticServiceClient autopushAnalyticServiceClient,
            IMISServiceClient misServiceClient,
            IFeatureFlagManager featureFlagManager)
		{
            _autopushAnalyticServiceClient = autopushAnalyticServiceClient;
            _misServiceClient = misServiceClient;
            _featureFlagManager = featureFlagManager;
		}

        public void RegisterAnalyticEvent(string analyticEvent)
        {
            // The string is queued exactly as received; no flag check or parsing applies here,
            // unlike the other autopush paths below.
            _autopushAnalyticServiceClient.EnqueueEventPublish(analyticEvent);
        }

		public void RegisterAPIAnalyticEvent(string @object, string context)
		{
			// Equals is ordinal and case-sensitive, so "jsapi" is ignored. The object name is
			// checked first, so the flag manager is only asked for "JSAPI" calls.
			if (@object.Equals("JSAPI")
                && _featureFlagManager.GetFlagValueIfInitializedOrDefault("toolbar.enable_js_api_analytics", false))
			{
                _autopushAnalyticServiceClient.EnqueueEventPublish(
                    FeatureUsageEvent.Create(
                        FeatureCategories.ApiUsage,
                        "Invoke",
                        @object,
                        context,
                        "Application",
                        null));
            }
		}

        public void RegisterRamUsageReportEvent(RamUsageStatInfoDto ramUsageStatInfoDto)
        {
            // This parse is case-sensitive, unlike the referrer parse below. A numeric string also
            // parses, even to a value the enum does not define.
            if (Enum.TryParse(ramUsageStatInfoDto.ReportType, out ReportType reportType))
            {
                // An Unknown type is dropped without logging; only a string that fails to parse
                // reaches the error branch.
                if (reportType != ReportType.Unknown)
                {
                    try
                    {
                        _autopushAnalyticServiceClient.EnqueueEventPublish(ApplicationProcessRamReportEvent.Create(reportType,
                            ramUsageStatInfoDto.AppInstanceId, ramUsageStatInfoDto.AppKey, ramUsageStatInfoDto.Percentiles));
                    }
                    catch (Exception e)
                    {
                        Log.Error("Failed to create process ram report", e);
                    }
                }
            }
            else
            {
                // A null ReportType fails TryParse, so it ends up here and logs with an empty
                // value.
                Log.Error($"Failed to create process ram report, unknown report type: {ramUsageStatInfoDto.ReportType}");
            }
        }

        public void RegisterPopupLaunch(AppLaunchEventDto appLaunchEventDto)
        {
			// The referrer is matched case-insensitively; an unknown value falls back to Popup
			// rather than dropping the event.
			if (!Enum.TryParse(appLaunchEventDto.Referrer, true, out LaunchReferrer referrer))
            {
                referrer = LaunchReferrer.Popup;
            }

            // Popups are recorded as successful web launches with zero timings, since no
            // timing is measured here.
            _misServiceClient.RegisterAppLaunchTech(
                new MISAppLaunchTechEvent(
                    appName: appLaunchEventDto.AppName,
                    appKey: appLaunchEventDto.AppKey,
                    location: appLaunchEventDto.AppLocation,
                    locationUrl: appLaunchEventDto.AppLocationUrl,
                    appType: AppLaunchType.Web,
                    referrer: referrer,
                    referrerAppKey: appLaunchEventDto.ReferrerAppKey,
                    result: LaunchResult.Launched,
                    reason: string.Empty,
                    visualContainer: VisualContainer.Simple,
                    appInstanceId: appLaunchEventDto.AppInstanceId,
                    updateDuration: TimeSpan.Zero,
                    startupDuration: TimeSpan.Zero));
            // Each popup launch produces two MIS records, the tech event above and this launch
            // event. Both carry the referrer resolved above, so the fallback to Popup applies to
            // both.
            _misServiceClient.RegisterAppLaunched(
                new MISAppLaunchEvent(
                    appLaunchEventDto.AppName,
                    appLaunchEventDto.AppKey,
                    null,
                    referrer,
                    appLaunchEventDto.ReferrerAppKey,
                    TimeSpan.Zero,
                    TimeSpan.Zero,
                    TimeSpan.Zero,
                    appLaunchEventDto.AppLocationUrl,
                    appLaunchEventDto.AppInstanceId));
        }

        public void RegisterPopupClosed(AppClosedEventDto appClosedEventDto)
        {
            // Shutdown selects ToolbarClosing and anything else selects No; the fourth argument is
            // always passed as 0.
            _misServiceClient.RegisterAppClosed(appClosedEventDto.AppName,
                appClosedEventDto.AppKey,
                appClosedEventDto.AppInstanceId,
                0,
                appClosedEventDto.Shutdown ? AppClosingReason.ToolbarClosing : AppClosingReason.No);
        }
    }
}
