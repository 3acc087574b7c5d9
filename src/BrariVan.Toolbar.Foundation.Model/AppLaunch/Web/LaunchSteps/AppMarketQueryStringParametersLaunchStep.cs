/*
 * Lets an injected appender rework a web app's launch URL with app market query parameters and
 * stores the result back on the launch message, unless the app's details opt out.
 */
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web.LaunchSteps;

public class AppMarketQueryStringParametersLaunchStep : IAppMarketQueryStringParametersLaunchStep
{
    private static readonly ILog Log = LogManager.GetLogger<AppMarketQueryStringParametersLaunchStep>();

    private readonly IAppMarketParameterAppender _appMarketParameterAppender;

    public AppMarketQueryStringParametersLaunchStep(IAppMarketParameterAppender appMarketParameterAppender)
    {
        _appMarketParameterAppender = appMarketParameterAppender;
    }

    public Task<StepResult> Perform(
        ILaunchMessage launchMessage,
        IAppLaunchingState appLaunchingState,
        ISplashScreenProgressTracker progressTracker,
        CancellationToken cancellationToken)
    {
        var webApp = (IWebAppLaunchMessage)launchMessage;

        // Opting out skips the appender entirely and leaves LocationUrl unchanged.
        if (webApp.WebApp.WebAppDetails.OmitAppmarketUrlParameter)
        {
            return Task.FromResult(StepResult.Successful());
        }

        // Whatever the appender returns replaces LocationUrl, so the appender alone decides the
        // URL's final form.
        var newLocationUrl = _appMarketParameterAppender.Handle(webApp.LocationUrl);

        Log.Debug("Update location url to '" + newLocationUrl + "'");
        webApp.LocationUrl = newLocationUrl;

        // No failure result is produced here; the step ends otherwise only if the cast or the
        // appender throws.
        return Task.FromResult(StepResult.Successful());
    }
}
