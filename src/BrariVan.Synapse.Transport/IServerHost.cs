/*
 * A communication object with an end point; SetClientConnectionHandler registers an Action that
 * receives IConnection instances.
 */
using System;

using Contracts = System.Diagnostics.Contracts;

namespace BrariVan.Synapse.Transport
{
	[Contracts.ContractClass(typeof(ContractClasses.BaseServerHostContract))]
	public interface IServerHost : ICommunicationObject
	{
		string EndPoint { get; }

		void SetClientConnectionHandler(Action<IConnection> clientConnectionHandler);
	}
}
