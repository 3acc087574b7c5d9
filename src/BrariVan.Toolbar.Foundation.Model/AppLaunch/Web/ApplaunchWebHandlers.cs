/*
 * AppLaunchContext is an immutable holder of the referrer and two referrer app keys for a launch.
 * AppMarketParameterAppender adds an appmarket-api-url query parameter, whose value is the current
 * environment's app market marker, to a URL.
 */
using System;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web
{
    public class AppLaunchContext
    {
        public string ReferrerAppKey { get; }
        public string BackwardCompatibleReferrerAppKey { get; }
        public LaunchReferrer Referrer { get; }


        public AppLaunchContext(string referrerAppKey, LaunchReferrer referrer,
            string bacwardCompatibleReferrerAppKey)
        {
            ReferrerAppKey = referrerAppKey;
            Referrer = referrer;
            BackwardCompatibleReferrerAppKey = bacwardCompatibleReferrerAppKey;
        }
    }

    [ManualRegistration]
    internal class AppMarketParameterAppender : IAppMarketParameterAppender
    {
        private readonly IToolbarContext _toolbarContext;

        /// <summary>
        /// Placeholder 0 is filled with the environment's AppMarketMarker, giving
        /// "appmarket-api-url=" followed by that marker.
        /// </summary>
        private const string AppMarketApiFormat = "appmarket-api-url={0}";

        public AppMarketParameterAppender(IToolbarContext toolbarContext)
        {
            _toolbarContext = toolbarContext;
        }

        /// <summary>
        /// A null or empty URL is returned unchanged; any other URL is parsed, gets the marker
        /// parameter appended to its query, and is returned as an absolute URI string.
        /// </summary>
        public string Handle(string originalUrl)
        {
            var appMarketApiMarker = string.Format(AppMarketApiFormat, _toolbarContext.Location.Environment.AppMarketMarker);
            return string.IsNullOrEmpty(originalUrl)
                ? originalUrl
                : new Uri(originalUrl, UriKind.RelativeOrAbsolute).AppendParamToQueryComponent(appMarketApiMarker).AbsoluteUri;
        }
    }
}
