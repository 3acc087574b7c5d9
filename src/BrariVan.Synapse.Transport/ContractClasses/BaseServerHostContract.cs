/*
 * Contract class for IServerHost. Because the interface derives from ICommunicationObject, it also
 * implements the inherited Id, State, Open, Close and Dispose members explicitly. Every body is
 * empty or returns a default value.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using Contracts = System.Diagnostics.Contracts;

namespace BrariVan.Synapse.Transport.ContractClasses
{
	[ExcludeFromCodeCoverage]
	[Contracts.ContractClassFor(typeof(IServerHost))]
	internal abstract class BaseServerHostContract : IServerHost
	{
		#region Implementation of IServerHost

		string IServerHost.EndPoint
		{
			// Returns string.Empty, whereas the options contracts return null for their EndPoint.
			get { return string.Empty; }
		}

		void IServerHost.SetClientConnectionHandler(Action<IConnection> clientConnectionHandler) { }

		#endregion

		#region Implementation of ICommunicationObject

		long ICommunicationObject.Id
		{
			get { return 0L; }
		}

		CommunicationState ICommunicationObject.State
		{
			get { return CommunicationState.Created; }
		}

		void ICommunicationObject.Open() { }

		void ICommunicationObject.Close() { }

		#endregion

		#region Implementation of IDisposable

		void IDisposable.Dispose() { }

		#endregion
	}
}
