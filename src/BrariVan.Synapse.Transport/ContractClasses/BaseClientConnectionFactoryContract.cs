/*
 * Contract class paired with IClientConnectionFactory through ContractClassFor; its explicit
 * Create adds no contract checks and simply returns null.
 */
using System.Diagnostics.CodeAnalysis;

using Contracts = System.Diagnostics.Contracts;

namespace BrariVan.Synapse.Transport.ContractClasses
{
	[ExcludeFromCodeCoverage]
	[Contracts.ContractClassFor(typeof(IClientConnectionFactory))]
	internal abstract class BaseClientConnectionFactoryContract : IClientConnectionFactory
	{
		IConnection IClientConnectionFactory.Create(IClientOptions options)
		{
			return null;
		}
	}
}
