/*
 * Redirects a web app's launch to the app market's app window when its details ask for the ADK
 * wrapper. The original URL is carried along as an encoded query value, and the message's
 * LocationUrl is rewritten in place.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web.LaunchSteps;

public class AddAdkWrapperLaunchStep : IAddAdkWrapperLaunchStep
{
    private static readonly ILog Log = LogManager.GetLogger<AddAdkWrapperLaunchStep>();

    private readonly IToolbarContext _toolbarContext;

    public AddAdkWrapperLaunchStep(IToolbarContext toolbarContext)
    {
        Argument.RequireNotNull(toolbarContext, "toolbarContext");
        _toolbarContext = toolbarContext;
    }

    public Task<StepResult> Perform(
        ILaunchMessage launchMessage,
        IAppLaunchingState appLaunchingState,
        ISplashScreenProgressTracker progressTracker,
        CancellationToken cancellationToken)
    {
        // The cast throws if a non-web launch message reaches this step.
        var webApp = (IWebAppLaunchMessage)launchMessage;
        if (webApp.WebAppDetails.UseAdkWrapper)
        {
            var launchUrlFromToolbarQueryKeyValue = HttpUtility.UrlEncode(webApp.LocationUrl);
            // For a server URI S ending in '/', the split gives the base S + "appmarket/" and the
            // remainder "embedded=true". A null server URI leaves only the relative
            // "appmarket/?embedded=true" to split.
            var embeddedQueryKeyHelpValues = (_toolbarContext.Location.ToolbarServerUri?.ToString() + "appmarket/?embedded=true").Split('?');
            var baseUrl = embeddedQueryKeyHelpValues[0];
            var others = embeddedQueryKeyHelpValues.Length > 1 ? embeddedQueryKeyHelpValues[1] : "";
            // The result is base + "appWindow/" + AppId + "?embedded=true&launchUrlFromToolbar=" +
            // the encoded original URL.
            var newLocationUrl = baseUrl + "appWindow/" + webApp.AppId + "?" + others + "&launchUrlFromToolbar=" + launchUrlFromToolbarQueryKeyValue;

            Log.Debug("Update location url to '" + newLocationUrl + "'");
            webApp.LocationUrl = newLocationUrl;
        }
        // Cancellation is checked after the rewrite, so a cancelled call throws with the URL
        // already changed.
        cancellationToken.ThrowIfCancellationRequested();
        return Task.FromResult(StepResult.Successful());
    }
}
