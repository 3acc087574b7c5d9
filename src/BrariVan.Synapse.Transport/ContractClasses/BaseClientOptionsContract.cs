/*
 * Contract class for IClientOptions, linked by ContractClassFor and excluded from coverage; both
 * explicit getters return default values (null and 0).
 */
using System.Diagnostics.CodeAnalysis;

using Contracts = System.Diagnostics.Contracts;

namespace BrariVan.Synapse.Transport.ContractClasses
{
	[ExcludeFromCodeCoverage]
	[Contracts.ContractClassFor(typeof(IClientOptions))]
	internal abstract class BaseClientOptionsContract : IClientOptions
	{
		string IClientOptions.EndPoint
		{
			get { return null; }
		}

		int IClientOptions.ConnectionTimeout
		{
			get { return 0; }
		}
	}
}
