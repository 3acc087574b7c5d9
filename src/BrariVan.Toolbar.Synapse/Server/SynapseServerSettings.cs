/*
 * Immutable launch settings for the Synapse server. The constructor rejects a null or empty
 * executable, endpoint, metadata directory or toolbar version. It replaces a non-positive action
 * timeout with a default. Every property has a private setter, so the values can be set only here.
 */
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Synapse;

namespace BrariVan.Toolbar.Synapse.Server
{
	public sealed class SynapseServerSettings : ISynapseServerSettings
	{
		/// <summary>
		/// 1000 ms × 60 × 5 = 300000 ms, which is five minutes.
		/// </summary>
		private const int DefaultActionTimeout = 1000 * 60 * 5;

		#region Constructors

		public SynapseServerSettings(string executable
			, string endpoint
			, int actionTimeoutMs
			, string metadataDirectory
			, string toolbarVersion
			, bool isMultiMachineInteropEnabled)
		{
			Argument.RequireNotNullOrEmpty(executable, "executable");
			Argument.RequireNotNullOrEmpty(endpoint, "endpoint");
			Argument.RequireNotNullOrEmpty(metadataDirectory, "metadataDirectory");
			Argument.RequireNotNullOrEmpty(toolbarVersion, "toolbarVersion");

			Endpoint = endpoint;
			MetadataDirectory = metadataDirectory;
			ToolbarVersion = toolbarVersion;
			Executable = executable;
			// For example, 0 or -5 becomes 300000, while 2000 stays 2000. A caller can pass 0 to
			// mean "use the default".
			ActionTimeoutMs = actionTimeoutMs <= 0 ? DefaultActionTimeout : actionTimeoutMs;
			IsMultiMachineInteropEnabled = isMultiMachineInteropEnabled;
		}

		#endregion

		#region Properties

		public string Executable { get; private set; }

		public string Endpoint { get; private set; }

		public string MetadataDirectory { get; private set; }

		public int ActionTimeoutMs { get; private set; }

		public string ToolbarVersion { get; private set; }

		public bool IsMultiMachineInteropEnabled { get; private set; }

		#endregion
	}
}
