/*
 * Contract class paired with IConnection via ContractClass and ContractClassFor; each member has
 * an empty body or returns a default value, with no checks.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using Contracts = System.Diagnostics.Contracts;

namespace BrariVan.Synapse.Transport.ContractClasses
{
	[ExcludeFromCodeCoverage]
	[Contracts.ContractClassFor(typeof(IConnection))]
	internal abstract class BaseConnectionContract : IConnection
	{
		#region Implementation of IConnection

		long IConnection.Id
		{
			get { return 0L; }
		}

		bool IConnection.IsConnected
		{
			get { return false; }
		}

		bool IConnection.IsHeartbeatRequired
		{
			get { return false; }
		}

		/// <summary>
		/// Implemented as a public property rather than explicitly like the other IConnection
		/// members, so it is also visible on the class type itself.
		/// </summary>
		public int QueuedMessagesCount => 0;

		void IConnection.Start(IObserver<byte[]> readObserver) { }

		void IConnection.QueueWriteMessage(byte[] message) { }

		void IConnection.QueueWriteMessage(byte[] message, IObserver<byte[]> observer) { }

		#endregion

		#region Implementation of IDisposable

		void IDisposable.Dispose() { }

		#endregion
	}
}
