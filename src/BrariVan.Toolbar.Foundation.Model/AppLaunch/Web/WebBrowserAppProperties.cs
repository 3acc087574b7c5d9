using System;
using System.Collections.Generic;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web
{
    /// <summary>
    /// A web app as it is launched in a browser: the app, the location and address it opens, the
    /// engine that hosts it and how its page is set up.
    /// </summary>
    public class WebBrowserAppProperties
    {
        public int AppId { get; set; }
        public string AppKey { get; set; }
        public string AppName { get; set; }
        public string AppInstanceId { get; set; }
        public string LocationName { get; set; }
        public string Url { get; set; }
        public BrowserEngineDescriptor BrowserEngine { get; set; }
        public bool NeedAuthentication { get; set; }
        public TimeSpan? SessionTimeout { get; set; }
        public bool TrackTimeout { get; set; }
        public bool LaunchExlusively { get; set; }
        public IDictionary<string, string> EnvironmentVariables { get; set; }
        public int? ZoomScale { get; set; }
        public bool AnalyticInjection { get; set; }
        public ScrollBarMode ScrollBarMode { get; set; }
        public string CustomStartupScript { get; set; }

        public override string ToString()
        {
            return $"AppKey: {AppKey}, AppInstanceId: {AppInstanceId}, Url: {Url}, Engine: {BrowserEngine}";
        }
    }
}
