/*
 * Reads Synapse settings given as prefix=value process arguments, such as the endpoint and the
 * application instance id, taking the first matching argument.
 */
using System;
using System.Linq;
using Common.Logging;
using JetBrains.Annotations;

namespace BrariVan.Synapse.Client.Internal
{
	internal static class CommandLine
	{
		private const string EndpointArgumentPrefix = @"synapse.endpoint=";
		private const string AppInstanceIdArgumentPrefix = @"synapse.appInstanceId=";

		private static readonly ILog Log = LogManager.GetLogger(typeof(CommandLine));

		[CanBeNull]
		public static string ReadEndpointArgumentValue() {
			return ReadArgumentValue(EndpointArgumentPrefix);
		}

		[CanBeNull]
		public static string ReadApplicationInstanceIdArgumentValue() {
			return ReadArgumentValue(AppInstanceIdArgumentPrefix);
		}

		[CanBeNull]
		public static string ReadArgumentValue(String argumentPrefix) {
			Log.DebugFormat(@"Reading command line argument {0}", argumentPrefix);
			// The match is case-sensitive and scans every argument, including the executable path;
			// when two arguments carry the prefix, only the first is used.
			var argument = System.Environment.GetCommandLineArgs().FirstOrDefault(x => x.StartsWith(argumentPrefix));
			if (argument == null) {
				Log.DebugFormat(@"Argument {0} not provided in command line", argumentPrefix);
				return null;
			}

			Log.TraceFormat(@"Argument successfully resolved from command line: {0}", argument);
			// Strips surrounding quotes only: synapse.appInstanceId="abc" yields abc, and an
			// argument that is just the prefix yields an empty string.
			return argument.Substring(argumentPrefix.Length).Trim('"');
		}
	}
}
