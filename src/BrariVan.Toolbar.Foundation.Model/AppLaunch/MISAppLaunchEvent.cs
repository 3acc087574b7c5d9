/*
 * Immutable record of one application launch. It carries the app's identity and location, who
 * referred the launch, and three measured durations: startup, terms-and-conditions check, and
 * update. Every value is set once in the constructor and exposed through get-only properties.
 */
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.DataAccess.Analytic.MISService;
using System;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
    public class MISAppLaunchEvent : IMISAppLaunchEvent
    {
        public string AppName { get; }
        public string AppKey { get; }
        public string AppLocation { get; }
        public LaunchReferrer Referrer { get; }
        public string ReferrerAppKey { get; }
        public TimeSpan StartupDuration { get; }
        public TimeSpan TermAndConditionsCheckDuration { get; }
        public TimeSpan UpdateDuration { get; }
        public string AppLocationUrl { get; }
        public string AppInstanceId { get; }

        /// <summary>
        /// Assigns each argument to the property of the same meaning, stored as given with no null
        /// or range checks; note that termCheckDuration feeds TermAndConditionsCheckDuration.
        /// </summary>
        public MISAppLaunchEvent(
            string appName,
            string appKey,
            string appLocation,
            LaunchReferrer referrer,
            string referrerAppKey,
            TimeSpan startupDuration,
            TimeSpan termCheckDuration,
            TimeSpan updateDuration,
            string appLocationUrl,
            string appInstanceId)
        {
            AppName = appName;
            AppKey = appKey;
            AppLocation = appLocation;
            Referrer = referrer;
            StartupDuration = startupDuration;
            TermAndConditionsCheckDuration = termCheckDuration;
            UpdateDuration = updateDuration;
            AppLocationUrl = appLocationUrl;
            AppInstanceId = appInstanceId;
            ReferrerAppKey = referrerAppKey;
        }
    }
}
