/*
 * Starts the Synapse server as a child process. Run collects the endpoint, the interop flag, the
 * toolbar version and the metadata directory from the settings, a broker id from the multi-machine
 * context, and the toolbar log directory. It turns these into "/"-prefixed command-line arguments.
 * It then awaits the subprocess creator until the new process has initialized and returns that
 * process to the caller.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.CommandLine;
using BrariVan.Toolbar.Foundation.Processes;
using BrariVan.Toolbar.Foundation.Synapse;

namespace BrariVan.Toolbar.Synapse.Server
{
	internal class SynapseServerLauncher : ISynapseServerLauncher
	{
		#region Fields

		private static readonly ILog Log = LogManager.GetLogger<SynapseServerLauncher>();
		private readonly IMultiMachineSynapseServiceContext _multiMachineSynapseServiceContext;
		private readonly IToolbarDirectoriesProvider _toolbarDirectoriesProvider;
		private readonly ISubProcessCreator _subProcessCreator;

		#endregion

		#region Constructors

		public SynapseServerLauncher(IMultiMachineSynapseServiceContext multiMachineSynapseServiceContext
			, IToolbarDirectoriesProvider toolbarDirectoriesProvider
			, ISubProcessCreator subProcessCreator)
		{
			Argument.RequireNotNull(toolbarDirectoriesProvider, "toolbarDirectoriesProvider");
			Argument.RequireNotNull(subProcessCreator, "subProcessCreator");

			_multiMachineSynapseServiceContext = multiMachineSynapseServiceContext;
			_toolbarDirectoriesProvider = toolbarDirectoriesProvider;
			_subProcessCreator = subProcessCreator;
		}

		#endregion

		#region ISynapseServerLauncher

		public async Task<IProcess> Run(ISynapseServerSettings serverSettings)
		{
			Argument.RequireNotNull(serverSettings, "serverSettings");

			var dictionary = new Dictionary<string, string>()
			{
				{ "SynapseEndpoint", serverSettings.Endpoint },
				{ "BrokerId", _multiMachineSynapseServiceContext.RenewBrokerId().ToString() },
				{ "EnableMultiMachineInterop", serverSettings.IsMultiMachineInteropEnabled.ToString() },
				{ "ToolbarVersion", serverSettings.ToolbarVersion },
				{ "MetadataDirectory", serverSettings.MetadataDirectory},
                { "LogDirectory", _toolbarDirectoriesProvider.ToolbarLogDirectory},
            };

			// Each key becomes an argument name with a "/" prefix followed by its value. The exact
			// layout comes from the extension method.
			var arguments = dictionary.ToCommandLineWithPrefix("/");

            Log.InfoFormat("Synapse host is launching");

            // With ConfigureAwait(false), the rest of the method does not return to the caller's
            // synchronization context, so the log line and the return may run on a thread-pool
            // thread.
            var process = await _subProcessCreator
			       .CreateAndWaitForInitialize(serverSettings.Executable, arguments)
			       .ConfigureAwait(false);

            Log.InfoFormat("Synapse host launch operation has been completed, synapse client is launching");

            return process;
		}

		#endregion
	}
}
