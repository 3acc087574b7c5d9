/*
 * Creates message-mode named pipe server instances on one endpoint name and wraps each connected
 * instance in a new PipeChannel, whose Initialize runs the factory to create the stream and wait
 * for a client. Each call makes a fresh instance, and MaxAllowedServerInstances lets several share
 * the name.
 */
using System;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using Nito.AsyncEx;

namespace BrariVan.Synapse.Client.Protocol.Internal.Transport
{
	/// <summary>
	/// Named Pipe server used to process incoming connections.
	/// </summary>
	internal class PipeServer
	{
		/// <summary>
		/// Used for both the input and output buffer sizes: 128 * 1024 = 131072 bytes each.
		/// </summary>
		private const int IoBufferSize = 128*1024; // 128KB

		private readonly string _endpoint;
		private readonly PipeSecurity _pipeSecurity;

		public PipeServer(string endpoint)
		{
			_endpoint = endpoint;
			// The rules below give the current Windows user full control and any authenticated
			// user read/write access to each pipe this server creates.
			_pipeSecurity = new PipeSecurity();

			var currentIdentity = System.Security.Principal.WindowsIdentity.GetCurrent();
			if (currentIdentity != null && currentIdentity.User != null)
			{
				_pipeSecurity.AddAccessRule(new PipeAccessRule(currentIdentity.User, PipeAccessRights.FullControl, AccessControlType.Allow));
			}

			_pipeSecurity.AddAccessRule(new PipeAccessRule(new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null),
				                                       PipeAccessRights.ReadWrite,
													   AccessControlType.Allow));
		}

		public async Task<PipeChannel> WaitForConnection(CancellationToken cancellationToken)
		{
			var channel = new PipeChannel();
			await channel.Initialize(() => WaitForConnectionInternal(cancellationToken)).ConfigureAwait(false);

			return channel;
		}

		public Task<PipeChannel> WaitForConnection()
		{
			return WaitForConnection(CancellationToken.None);
		}

		private async Task<PipeStream> WaitForConnectionInternal(CancellationToken cancellationToken)
		{
			// ReadMode is set to Message so PipeChannel's reads report IsMessageComplete at
			// message boundaries.
			var serverStream = new NamedPipeServerStream(_endpoint, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances,
			                                             PipeTransmissionMode.Message, PipeOptions.WriteThrough | PipeOptions.Asynchronous,
			                                             IoBufferSize, IoBufferSize, _pipeSecurity)
				{
					ReadMode = PipeTransmissionMode.Message
				};

            // If cancellation ends the wait, the callback given disposes the unconnected server
            // stream.
            await AsyncFactory.FromApm(serverStream.BeginWaitForConnection, serverStream.EndWaitForConnection)
				.WithWaitCancellation(cancellationToken, t => serverStream.Dispose())
				.ConfigureAwait(false);

			return serverStream;
		}
	}
}
