/*
 * Client settings that the connection factory's Create receives: an end point string and an int
 * connection timeout.
 */
using Contracts = System.Diagnostics.Contracts;

namespace BrariVan.Synapse.Transport
{
	[Contracts.ContractClass(typeof(ContractClasses.BaseClientOptionsContract))]
	public interface IClientOptions
	{
		string EndPoint { get; }
		int ConnectionTimeout { get; }
	}
}
