/*
 * Connects to a named pipe on the local machine and wraps the result in a PipeChannel. The
 * blocking Connect call runs on a dedicated background thread, and its outcome is passed back
 * through a TaskCompletionSource. Cancellation is handled by a token registration: it closes the
 * client stream and aborts the connecting thread. The thread catches that abort and turns it into
 * a cancelled task.
 */
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using Nito.AsyncEx;

namespace BrariVan.Synapse.Client.Protocol.Internal.Transport
{
    internal sealed class PipeTransportChannelFactory : ITransportChannelFactory
    {
        private static readonly ILog Log = LogManager.GetLogger<PipeTransportChannelFactory>();
        private readonly string _endpoint;

        public PipeTransportChannelFactory(string endpoint)
        {
            _endpoint = endpoint;
        }

        public async Task<ITransportChannel> Create(CancellationToken cancellationToken)
        {
            var channel = new PipeChannel();

            await channel.Initialize(() => ConnectInternal(cancellationToken)).ConfigureAwait(false);

            return channel;
        }

        internal Task<PipeStream> ConnectInternal(CancellationToken cancellationToken)
        {
            var connectCompletion = new TaskCompletionSource<PipeStream>();

            Thread? thread = null;
            // Declared as null first so the cancellation callback inside the lambda can refer to
            // the thread it runs on.
            thread = new Thread(() =>
            {
                try
                {
                    // "." names the local machine as the pipe server.
                    var clientStream = new NamedPipeClientStream(".", _endpoint, PipeDirection.InOut, PipeOptions.WriteThrough | PipeOptions.Asynchronous);

                    // The registration lasts only until Connect returns and the result is set.
                    // Cancelling after that no longer closes the connected stream.
                    using (cancellationToken.Register(() =>
                    {
                        Log.InfoFormat("Cancelling connection");
                        clientStream.Close();
                        clientStream.Dispose();
                        thread!.Abort();
                    }))
                    {
                        clientStream.Connect();
                        // ReadMode can only be set on a connected pipe, so it follows Connect.
                        clientStream.ReadMode = PipeTransmissionMode.Message;
                        connectCompletion.TrySetResultWithBackgroundContinuations(clientStream);
                    }
                }
                catch (ThreadAbortException)
                {
                    Log.Info("Connection thread aborted");
                    connectCompletion.TrySetCanceledWithBackgroundContinuations();
                    // ResetAbort stops the abort from propagating, so the thread ends normally
                    // after marking the task cancelled.
                    Thread.ResetAbort();
                }
                catch (System.Exception exception)
                {
                    connectCompletion.TrySetExceptionWithBackgroundContinuations(exception);
                }
            });

            // A background thread does not keep the process alive while it waits for a server.
            thread.IsBackground = true;
            thread.Start();

            return connectCompletion.Task;
        }
    }
}
