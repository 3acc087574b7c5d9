/*
 * Holds the details of one application launch as an immutable value: the constructor copies its
 * ten arguments into get-only properties, so nothing changes after construction. It records the
 * app's identity and location, how the launch was referred, the instance id and three durations
 * measured during startup.
 */
using System;

namespace BrariVan.Toolbar.DataAccess.Analytic.MISService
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
        /// The termCheckDuration argument fills TermAndConditionsCheckDuration; every argument is
        /// stored as given, with no null or range checks.
        /// </summary>
        public MISAppLaunchEvent(string appName, string appKey, string appLocation, LaunchReferrer referrer, string referrerAppKey,
            TimeSpan startupDuration, TimeSpan termCheckDuration, TimeSpan updateDuration, string appLocationUrl,
            string appInstanceId)
        {
            this.AppName = appName;
            this.AppKey = appKey;
            this.AppLocation = appLocation;
            this.Referrer = referrer;
            this.StartupDuration = startupDuration;
            this.TermAndConditionsCheckDuration = termCheckDuration;
            this.UpdateDuration = updateDuration;
            this.AppLocationUrl = appLocationUrl;
            this.AppInstanceId = appInstanceId;
            ReferrerAppKey = referrerAppKey;
        }
    }
}
