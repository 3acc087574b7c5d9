using System.Collections;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation.CommandLine;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.StartupSteps
{
    /// <summary>
    /// Captures the environment the toolbar was started with into the log, sorted by name, for
    /// diagnosing launches of the apps that inherit it.
    /// </summary>
    internal sealed class CaptureEnvironmentVariablesStep : IStartupStep
    {
        private static readonly ILog Log = LogManager.GetLogger<CaptureEnvironmentVariablesStep>();

        public string Description => "Capture environment variables";

        public Task Perform(StartupContext startupContext)
        {
            var variables = System.Environment.GetEnvironmentVariables()
                .Cast<DictionaryEntry>()
                .Select(entry => $"{entry.Key}={entry.Value}".ObfuscatePasswords())
                .OrderBy(line => line);
            Log.DebugFormat("Environment variables:\n{0}", string.Join("\n", variables));
            return Task.CompletedTask;
        }
    }
}
