/*
 * Accepts incoming named-pipe connections on one endpoint and wraps each in a PipeChannel. Each
 * WaitForConnection call creates a new server instance in message mode and waits for one client.
 * The resulting stream is handed to PipeChannel.Initialize as its stream factory. All instances
 * share one PipeSecurity, built once in the constructor.
 */
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using Nito.AsyncEx;

namespace BrariVan.Synapse.Client.Protocol.Internal.Transport
{
    internal class PipeServer
    {
        /// <summary>
        /// 128 KiB, used for both the input and the output buffer of each server instance.
        /// </summary>
        private const int IoBufferSize = 128 * 1024;

        private readonly string _endpoint;
        private readonly PipeSecurity _pipeSecurity;

        public PipeServer(string endpoint)
        {
            _endpoint = endpoint;
            _pipeSecurity = new PipeSecurity();
            {
                var currentIdentity = WindowsIdentity.GetCurrent();

                // The current user is granted FullControl only when an identity with a user SID is
                // available; authenticated users get ReadWrite in every case.
                if (currentIdentity != null && currentIdentity.User != null)
                {
                    _pipeSecurity.AddAccessRule(new PipeAccessRule(currentIdentity.User, PipeAccessRights.FullControl, AccessControlType.Allow));
                }

                // Allow authenticated users read and write access to the pipe.
                _pipeSecurity.AddAccessRule(new PipeAccessRule(new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null), PipeAccessRights.ReadWrite, AccessControlType.Allow));
            }
        }

        public async Task<PipeChannel> WaitForConnection(CancellationToken cancellationToken)
        {
            var pipeChannel = new PipeChannel();
            await pipeChannel.Initialize(() => WaitForConnectionInternal(cancellationToken));
            return pipeChannel;
        }

        public Task<PipeChannel> WaitForConnection()
        {
            return WaitForConnection(CancellationToken.None);
        }

        private async Task<PipeStream> WaitForConnectionInternal(CancellationToken cancellationToken)
        {
            // -1 requests the maximum number of server instances, so repeated calls can each open
            // another instance on the same name. Reads are switched to message mode to match the
            // message transmission mode.
            var serverStream = new NamedPipeServerStream(_endpoint, PipeDirection.InOut, -1, PipeTransmissionMode.Message, PipeOptions.WriteThrough | PipeOptions.Asynchronous, IoBufferSize, IoBufferSize, _pipeSecurity)
            {
                ReadMode = PipeTransmissionMode.Message
            };

            // The callback passed with the token disposes serverStream. It is the only path in
            // this method that releases the stream.
            await AsyncFactory.FromApm(serverStream.BeginWaitForConnection, serverStream.EndWaitForConnection)
                .WithWaitCancellation(cancellationToken, t => serverStream.Dispose());

            return serverStream;
        }
    }
}
