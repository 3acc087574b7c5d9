/*
 * Builds an IConnection from IClientOptions; ContractClass points to its contract class.
 */
using Contracts = System.Diagnostics.Contracts;

namespace BrariVan.Synapse.Transport
{
	[Contracts.ContractClass(typeof(ContractClasses.BaseClientConnectionFactoryContract))]
	public interface IClientConnectionFactory
	{
		IConnection Create(IClientOptions options);
	}
}
