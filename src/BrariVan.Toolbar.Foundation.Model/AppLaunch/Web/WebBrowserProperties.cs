/*
 * Holds the per-browser values a host needs, nearly all fixed at construction. CreateFrom copies
 * the matching fields from WebBrowserAppProperties and drops the rest, such as app id, location
 * name, engine, scroll mode and startup script.
 */
using System;
using System.Collections.Generic;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web
{
    /// <summary>
    /// What a browser host needs to create one browser: the address to load and the app it shows.
    /// OrignalUrl keeps the address as it was before authentication rewrote Url.
    /// </summary>
    public class WebBrowserProperties
    {
        public WebBrowserProperties(string url, string appKey, string appName, string appInstanceId,
                                    bool needAuthentication, TimeSpan? sessionTimeout, bool launchExclusively,
                                    IDictionary<string, string> environmentVariables,
                                    int? zoomScale = null, bool analyticInjection = false)
        {
            Url = url;
            AppKey = appKey;
            AppName = appName;
            AppInstanceId = appInstanceId;
            NeedAuthentication = needAuthentication;
            SessionTimeout = sessionTimeout;
            LaunchExclusively = launchExclusively;
            // A null dictionary becomes an empty one, so readers never need a null check. A
            // dictionary that is passed in is stored rather than copied, so later changes to it
            // show through.
            EnvironmentVariables = environmentVariables ?? new Dictionary<string, string>();
            ZoomScale = zoomScale;
            AnalyticInjection = analyticInjection;
        }

        public string Url { get; }
        /// <summary>
        /// The only settable property. Neither the constructor nor CreateFrom sets it, so it stays
        /// null until a caller assigns it.
        /// </summary>
        public string OrignalUrl { get; set; }
        public string AppKey { get; }
        public string AppName { get; }
        public string AppInstanceId { get; }
        public bool NeedAuthentication { get; }
        public TimeSpan? SessionTimeout { get; }
        public bool LaunchExclusively { get; }
        public IDictionary<string, string> EnvironmentVariables { get; }
        public int? ZoomScale { get; }
        public bool AnalyticInjection { get; }

        public static WebBrowserProperties CreateFrom(WebBrowserAppProperties properties)
        {
            return new WebBrowserProperties(properties.Url, properties.AppKey, properties.AppName, properties.AppInstanceId,
                properties.NeedAuthentication, properties.SessionTimeout, properties.LaunchExlusively,
                properties.EnvironmentVariables, properties.ZoomScale, properties.AnalyticInjection);
        }

        public override string ToString()
        {
            // Shows only the key, instance and address, leaving out the environment variables and
            // other settings.
            return $"AppKey: {AppKey}, AppInstanceId: {AppInstanceId}, Url: {Url}";
        }
    }
}
