/*
 * Contract class for IServerOptions linked by ContractClassFor; its explicit EndPoint and
 * ListeningPoolSize getters return null and 0.
 */
using System.Diagnostics.CodeAnalysis;

using Contracts = System.Diagnostics.Contracts;

namespace BrariVan.Synapse.Transport.ContractClasses
{
	[ExcludeFromCodeCoverage]
	[Contracts.ContractClassFor(typeof(IServerOptions))]
	internal abstract class BaseServerOptionsContract : IServerOptions
	{
		string IServerOptions.EndPoint
		{
			get { return null; }
		}

		int IServerOptions.ListeningPoolSize
		{
			get { return 0; }
		}
	}
}
