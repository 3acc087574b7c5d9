/*
 * At service startup, fixes the process's AppUserModelId from the AppUserModelId argument or a
 * fresh GUID. It publishes the id both as the AUTOBAHN_APP_USER_MODEL_ID environment variable and
 * through ProcessAppUserModelIdHelper.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Instrumentation;

using Common.Logging;

namespace BrariVan.Toolbar.Foundation.Configuration
{
    [ManualRegistration]
    internal class ProcessAppUserModelIdProvider : IToolbarApplicationService
    {
        private readonly ICommandLineArguments _commandLineArguments;
        private static readonly ILog Log = LogManager.GetLogger<ProcessAppUserModelIdProvider>();

        public ProcessAppUserModelIdProvider(ICommandLineArguments commandLineArguments)
        {
            _commandLineArguments = commandLineArguments;
        }

        public Task Initialize()
        {
   
            // Without the argument a new GUID is made on every start, so the id differs between
            // runs.
            var appUserModelId = string.IsNullOrEmpty(_commandLineArguments.AppUserModelId) ?
                                 Guid.NewGuid().ToString() : _commandLineArguments.AppUserModelId;

            if (!string.IsNullOrEmpty(appUserModelId))
            {
                try
                {
                    // Set with process scope, so only this process and child processes started
                    // after this call see the variable.
                    Environment.SetEnvironmentVariable("AUTOBAHN_APP_USER_MODEL_ID", appUserModelId);
                    ProcessAppUserModelIdHelper.SetProcessAppId(appUserModelId);

                    Log.Info("Added AUTOBAHN_APP_USER_MODEL_ID=" + appUserModelId + " as an environment variable");
                }
                catch (Exception ex)
                {
                    // A failure is logged and not rethrown, so startup goes on. If setting the
                    // variable throws, SetProcessAppId is skipped.
                    Log.Warn("Failed to set AUTOBAHN_APP_USER_MODEL_ID environment variable", ex);
                }
            }

            // All the work is synchronous, so the returned task is already complete.
            return TaskHelper.CompletedTask;
        }
    }
}
