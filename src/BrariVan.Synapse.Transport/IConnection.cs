/*
 * Connection contract: Start takes an observer of incoming byte arrays, and QueueWriteMessage
 * queues outgoing byte arrays, optionally with an observer for each message.
 */
using System;

using Contracts = System.Diagnostics.Contracts;

namespace BrariVan.Synapse.Transport
{
	[Contracts.ContractClass(typeof(ContractClasses.BaseConnectionContract))]
	public interface IConnection : IDisposable
	{
		long Id { get; }
		bool IsConnected { get; }
		bool IsHeartbeatRequired { get; }
		int QueuedMessagesCount { get; }

		void Start(IObserver<byte[]> readObserver);
		void QueueWriteMessage(byte[] message);
		void QueueWriteMessage(byte[] message, IObserver<byte[]> observer);
	}
}
