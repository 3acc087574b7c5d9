/*
 * Server settings: an end point string and an int ListeningPoolSize, both read-only.
 */
using Contracts = System.Diagnostics.Contracts;

namespace BrariVan.Synapse.Transport
{
	[Contracts.ContractClass(typeof(ContractClasses.BaseServerOptionsContract))]
	public interface IServerOptions
	{
		string EndPoint { get; }

		int ListeningPoolSize { get; }
	}
}
