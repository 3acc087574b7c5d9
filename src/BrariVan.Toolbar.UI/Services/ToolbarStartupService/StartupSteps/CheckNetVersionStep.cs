/*
 * Reads the Release value under the .NET Framework 4 registry key in HKLM and compares it with a
 * fixed threshold. A missing key or value only logs a warning and returns. A lower value awaits a
 * user message and then throws StartupInterruptedException with a shutdown reason. The message is
 * shown before the throw, so the user sees it before startup stops.
 */
using System.Threading.Tasks;
using Common.Logging;
using Microsoft.Win32;
using BrariVan.Toolbar.Foundation.UI.Startup;
using BrariVan.Toolbar.Foundation.UI.UserMessageService;
using BrariVan.Toolbar.Foundation.UserSettings;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.StartupSteps
{
    /// <summary>
    /// Stops startup, after telling the user, when the installed .NET Framework 4 release is older
    /// than 4.7.2. When the release can't be read the check is skipped.
    /// </summary>
    internal sealed class CheckNetVersionStep : IStartupStep
    {
        private static readonly ILog Log = LogManager.GetLogger<CheckNetVersionStep>();
        private const string NetFrameworkSetupKey = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full";
        /// <summary>
        /// The lowest passing Release value. Values at or above it pass, so 461808 passes and
        /// 461807 stops startup.
        /// </summary>
        private const int NetFramework472Release = 461808;
        private readonly IUserMessageService _userMessageService;

        public CheckNetVersionStep(IUserMessageService userMessageService)
        {
            _userMessageService = userMessageService;
        }

        public string Description => "Check .NET version";

        public async Task Perform(StartupContext startupContext)
        {
            int? release = null;
            // The using block disposes the key even when the read fails. A null key from
            // OpenSubKey is allowed in a using statement.
            using (var key = Registry.LocalMachine.OpenSubKey(NetFrameworkSetupKey))
            {
                // The ?. covers a missing key. The "as int?" turns an absent value, or one stored
                // as a non-integer type, into null, which the next check treats as unknown.
                release = key?.GetValue("Release") as int?;
            }

            if (release == null)
            {
                Log.Warn(".NET Framework release could not be read; the check is skipped");
                return;
            }

            // Release cannot be null here. The lifted comparison behaves like a plain int
            // comparison.
            if (release < NetFramework472Release)
            {
                Log.WarnFormat(".NET Framework release {0} is older than 4.7.2", release);
                await _userMessageService.Show(UserMessageType.NetFramework472OrHigherIsNotInstalled);
                throw new StartupInterruptedException(".NET Framework 4.7.2 or higher is not installed.", ShutdownReason.ShutdownBecauseNetFrameworkIsNotFound);
            }
        }
    }
}
