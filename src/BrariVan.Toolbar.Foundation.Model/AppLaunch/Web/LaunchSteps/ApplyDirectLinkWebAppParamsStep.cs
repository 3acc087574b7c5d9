/*
 * Appends a launch message's direct-link parameters to its LocationUrl, placing them ahead of any
 * fragment and choosing '?' or '&' by whether a query already exists. It works on any launch
 * message, not only web ones, and always reports success.
 */
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.Applications.Contracts;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web.LaunchSteps;

internal class ApplyDirectLinkWebAppParamsStep : IApplyDirectLinkWebAppParamsStep
{
    private static readonly ILog Log = LogManager.GetLogger<ApplyDirectLinkWebAppParamsStep>();

    public Task<StepResult> Perform(ILaunchMessage launchMessage, IAppLaunchingState appLaunchingState, ISplashScreenProgressTracker progressTracker, CancellationToken cancellationToken)
    {
        // Nothing happens without parameters. With parameters but no URL, only a warning is logged
        // and the step still succeeds.
        if (launchMessage.DirectLinkAppParams != null)
        {
            if (launchMessage.LocationUrl == null)
            {
                Log.Warn("Attempt to apply DirectLinkAppParams for null LocationUrl for application " + launchMessage.AppKey);
            }
            else
            {
                Log.Info("Applying params to web app url: " + launchMessage.DirectLinkAppParams);
                launchMessage.LocationUrl = AppendQueryString(launchMessage.LocationUrl, launchMessage.DirectLinkAppParams);
                Log.InfoFormat("Params applied to web app url: {0}", launchMessage.LocationUrl);
            }
        }

        return Task.FromResult(StepResult.Successful());
    }

    /// <summary>
    /// Parameters go before any fragment, e.g. "a?x=1#f" plus "y=2" gives "a?x=1&amp;y=2#f". A '?'
    /// found only inside the fragment is ignored and "?" is used, and the first '#' decides where they
    /// go.
    /// </summary>
    private string AppendQueryString(string originalUrl, string queryParams)
    {
        // With no '#', the parameters go at the end: "a?x=1" plus "y=2" gives "a?x=1&y=2".
        var indexOfStartingPoint = originalUrl.Contains("#") ? originalUrl.IndexOf("#") : originalUrl.Length;
        var separator = originalUrl.Substring(0, indexOfStartingPoint).Contains("?") ? "&" : "?";
        var paramsPlaceholder = separator + queryParams;
        // queryParams is inserted as given, with no encoding.
        return originalUrl.Insert(indexOfStartingPoint, paramsPlaceholder);
    }
}
