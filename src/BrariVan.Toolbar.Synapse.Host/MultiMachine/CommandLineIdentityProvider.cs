/*
 * Gives the host its identity: the broker id taken from the command line as a Guid, plus the local
 * machine name.
 */
using System;
using BrariVan.Synapse.Environment.Environment;

namespace BrariVan.Toolbar.Synapse.Host.MultiMachine
{
	internal sealed class CommandLineIdentityProvider : IIdentityProvider
	{
		private readonly Guid _id;

		public CommandLineIdentityProvider(ISynapseCommandLineArgumentProvider argumentProvider)
		{
			// Throws if BrokerId is null or is not a valid Guid string.
			_id = new Guid(argumentProvider.BrokerId);
			MachineName = System.Environment.MachineName;
		}

		public Guid Id => _id;

		public string MachineName { get; }
	}
}
