/*
 * Read-only shape of an app launch event: time spent updating, checking terms and conditions and
 * starting, plus app identity, location and the launch referrer.
 */
using System;

namespace BrariVan.Toolbar.DataAccess.Analytic.MISService
{
    public interface IMISAppLaunchEvent
    {
        TimeSpan UpdateDuration { get; }

        TimeSpan TermAndConditionsCheckDuration { get; }

        TimeSpan StartupDuration { get; }
        
        string AppName { get; }

        string AppKey { get; }

        string AppLocation { get; }

        LaunchReferrer Referrer { get; }

        string ReferrerAppKey { get; }

        string AppLocationUrl { get; }

        string AppInstanceId { get; }
    }
}
