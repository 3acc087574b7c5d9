/*
 * Reads the OS description from the version service and compares its version with Windows 7. Only
 * a version ordered below Windows 7 stops startup, and Windows 7 itself passes. On a stop it logs
 * the readable name, awaits the user message and then throws StartupInterruptedException, so the
 * message always comes before the shutdown.
 */
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.SystemInformation;
using BrariVan.Toolbar.Foundation.UI.Startup;
using BrariVan.Toolbar.Foundation.UI.UserMessageService;
using BrariVan.Toolbar.Foundation.UserSettings;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.StartupSteps
{
    /// <summary>
    /// Stops startup on a Windows older than 7, after telling the user. An OS the toolbar does not
    /// know (newer ones) passes.
    /// </summary>
    internal sealed class CheckOSVersionStep : IStartupStep
    {
        private static readonly ILog Log = LogManager.GetLogger<CheckOSVersionStep>();
        private readonly IOSVersionService _osVersionService;
        private readonly IUserMessageService _userMessageService;

        public CheckOSVersionStep(IOSVersionService osVersionService, IUserMessageService userMessageService)
        {
            _osVersionService = osVersionService;
            _userMessageService = userMessageService;
        }

        public string Description => "Check OS version";

        public async Task Perform(StartupContext startupContext)
        {
            var description = _osVersionService.Description;
            // This relies on the ordering of OSVersion values. Anything that compares equal to or
            // above Windows7 continues without a message.
            if (description.Version < OSVersion.Windows7)
            {
                Log.WarnFormat("OS '{0}' is not supported", description.HumanReadableName);
                await _userMessageService.Show(UserMessageType.OSNotSupported);
                // The shutdown reason travels with the exception, so whoever catches it can tell
                // this stop from others.
                throw new StartupInterruptedException("OS version is not supported.", ShutdownReason.ShutdownBecauseOsVersionIsNotSupported);
            }
        }
    }
}
