/*
 * Reads Synapse settings from the process command line, where each value is passed as one argument
 * made of a prefix followed by the value. Both public readers delegate to ReadArgumentValue with
 * their own prefix.
 */
namespace BrariVan.Synapse.Client.Internal
{
    using System;
    using System.Linq;
    using System.Reactive.Linq;
    using BrariVan.Synapse;
    using BrariVan.Synapse.Model;
    using Common.Logging;
    using JetBrains.Annotations;

    internal static class CommandLine
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(CommandLine));

        private const string EndpointArgumentPrefix = "synapse.endpoint=";
        private const string AppInstanceIdArgumentPrefix = "synapse.appInstanceId=";

        [CanBeNull]
        public static string ReadEndpointArgumentValue()
        {
            return ReadArgumentValue(EndpointArgumentPrefix);
        }

        [CanBeNull]
        public static string ReadApplicationInstanceIdArgumentValue()
        {
            return ReadArgumentValue(AppInstanceIdArgumentPrefix);
        }

        [CanBeNull]
        public static string ReadArgumentValue([NotNull] string argumentPrefix)
        {
            Log.DebugFormat("Reading command line argument {0}", argumentPrefix);

            // Searches every argument, including the program path at index zero, and takes the
            // first match, so a repeated argument keeps its first value.
            var argumentValue = Environment.GetCommandLineArgs().FirstOrDefault(x => x.StartsWith(argumentPrefix));
            if (argumentValue == null)
            {
                Log.DebugFormat("Argument {0} not provided in command line", argumentPrefix);
                return null;
            }

            Log.TraceFormat("Argument successfully resolved from command line: {0}", argumentValue);
            // For example synapse.appInstanceId="a1" becomes a1: the prefix is cut off and quote
            // characters at either end are trimmed.
            return argumentValue.Substring(argumentPrefix.Length).Trim('"');
        }
    }
}
