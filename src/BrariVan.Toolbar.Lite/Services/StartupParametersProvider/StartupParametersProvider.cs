/*
 * Captures the process command line and the DefaultLocation app setting into a StartupParameters
 * object when ReadStartupParameters is called, logging both with secret values masked. Until that
 * call StartupParameters returns null, which the Lite argument provider treats as an error.
 */
using System;
using System.Configuration;
using System.Linq;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Lite.Model.Configuration;

namespace BrariVan.Toolbar.Lite.Services.StartupParametersProvider
{
    [ManualRegistration]
    internal class StartupParametersProvider : IStartupParametersProvider
    {
        private static readonly ILog Log = LogManager.GetLogger<StartupParametersProvider>();

        /// <summary>
        /// Values of these keys are never written to the log; matching ignores case, as the
        /// parser's key lookup does.
        /// </summary>
        private static readonly string[] SensitiveArgumentKeys = { "ngl.saml", "toolbar.proxy.credential.password" };

        private IStartupParameters _startupParameters;

        public void ReadStartupParameters()
        {
            Log.Debug($"Reading startup parameters");

            // static & read-only
            Log.Debug($"Obtaining command line args");
            // The first element is the executable path; it has no "key=" form, so the parser skips
            // it.
            var commandLineArgs = Environment.GetCommandLineArgs();

            var defaultLocation = ConfigurationManager.AppSettings["DefaultLocation"];

            var loggableArgs = String.Join(" ", commandLineArgs.Select(MaskSensitiveArgument));
            Log.DebugFormat("Command line: {0}", loggableArgs);
            Log.DebugFormat("Args: {0}", loggableArgs);
            Log.DebugFormat("Default Locaiton: {0}", defaultLocation);

            _startupParameters = new StartupParameters(commandLineArgs)
            {
                DefaultLocation = defaultLocation,
            };
        }

        public IStartupParameters StartupParameters => _startupParameters;

        private static string MaskSensitiveArgument(string arg)
        {
            if (arg == null)
            {
                return null;
            }

            foreach (var key in SensitiveArgumentKeys)
            {
                if (arg.StartsWith(key + "=", StringComparison.InvariantCultureIgnoreCase))
                {
                    // The whole value is replaced, so "NGL.SAML=abc" logs as "ngl.saml=***" in the
                    // key's own casing.
                    return key + "=***";
                }
            }

            return arg;
        }
    }
}
