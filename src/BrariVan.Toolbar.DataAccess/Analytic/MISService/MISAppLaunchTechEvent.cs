/*
 * Record of one app launch for reporting: the app and its location, launch type and referrer,
 * result and reason, visual container, instance id, and two timing spans. Unlike the autopush
 * events, it has no Data dictionary. Every value is fixed at construction through get-only
 * properties.
 */
using System;

namespace BrariVan.Toolbar.DataAccess.Analytic.MISService
{
    public sealed class MISAppLaunchTechEvent
    {
        /// <summary>
        /// Arguments are stored as given with no checks, so null strings stay null. Assignment
        /// order differs from parameter order, but each property gets its matching argument.
        /// </summary>
        public MISAppLaunchTechEvent(string appName,
            string appKey,
            string location,
            string locationUrl,
            AppLaunchType appType,
            LaunchReferrer referrer,
            string referrerAppKey,
            LaunchResult result,
            string reason,
            VisualContainer visualContainer,
            string appInstanceId,
            TimeSpan updateDuration,
            TimeSpan startupDuration)
        {
            AppName         = appName;
            AppKey          = appKey;
            Location        = location;
            LocationUrl     = locationUrl;
            AppType         = appType;
            Referrer        = referrer;
            Result          = result;
            VisualContainer = visualContainer;
            AppInstanceId   = appInstanceId;
            UpdateDuration  = updateDuration;
            StartupDuration = startupDuration;
            ReferrerAppKey = referrerAppKey;
            Reason          = reason;
        }

        public string AppName { get; }

        public string AppKey { get; }

        public string AppInstanceId { get; }

        public string Location { get; }

        public string LocationUrl { get; }

        public string Reason { get; }

        public AppLaunchType AppType { get; }

        public LaunchReferrer Referrer { get; }

        public string ReferrerAppKey { get; }

        public LaunchResult Result { get; }

        public VisualContainer VisualContainer { get; }

        /// <summary>
        /// Durations are kept as TimeSpan, so conversion to a unit is left to whoever reads them.
        /// </summary>
        public TimeSpan UpdateDuration { get; }

        public TimeSpan StartupDuration { get; }
    }
}
