/*
 * Relays multi-machine messages: bytes received through ProcessRequest are pushed to subscribers
 * of IncomingMessages, and TrySendToServer passes outgoing bytes to the host Synapse client, which
 * is created on the first send.
 */
using System;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Synapse.Environment.Environment;

namespace BrariVan.Toolbar.Synapse.Host.MultiMachine
{
	internal sealed class MultiMachineInvocationHandler : IMultiMachineTransport, IMultiMachineRequestProcessor
	{
		private static readonly ILog Log = LogManager.GetLogger<MultiMachineInvocationHandler>();
		private readonly Lazy<IHostSynapseClient> _synapseClient;
		private readonly Subject<byte[]> _incomingMessages = new Subject<byte[]>();
		
		public MultiMachineInvocationHandler(Func<IHostSynapseClient> synapseClient)
		{
			// The factory runs only on the first TrySendToServer call; later sends reuse that same
			// client.
			_synapseClient = new Lazy<IHostSynapseClient>(synapseClient);
		}

		public Task ProcessRequest(byte[] bytes)
		{
			// Exceptions thrown by subscribers during OnNext are logged and swallowed, so the
			// caller always gets a completed task.
			try
			{
				_incomingMessages.OnNext(bytes);
			}
			catch (Exception ex)
			{
				Log.InfoFormat("Exception during handling received message", ex);
			}
			return TaskHelper.CompletedTask;
		}

		public async Task<bool> TrySendToServer(string currentBrokerId, string targetBrokerId, byte[] data)
		{
			Log.DebugFormat("Sending {0} bytes message to {1} ", data.Length, targetBrokerId);
			
			bool res = await _synapseClient.Value.TrySendMultiMachineMessage(currentBrokerId, targetBrokerId, data);

			Log.DebugFormat("Multi-machine interop message {0} sent", res ? "successfully" : "not");

			return res;
		}

		public IObservable<byte[]> IncomingMessages => _incomingMessages;
	}
}
