/*
 * Opens named-pipe transport channels to a pipe on the local machine. Create builds a PipeChannel
 * and awaits its Initialize, passing a delegate that runs ConnectInternal with the caller's
 * cancellation token. ConnectInternal does the blocking connect on its own background thread and
 * reports the outcome through a TaskCompletionSource. The task ends with the connected stream in
 * message read mode, as cancelled, or with the thrown exception. Cancelling closes and disposes
 * the stream and aborts the connect thread.
 */
using System;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using Nito.AsyncEx;

namespace BrariVan.Synapse.Client.Protocol.Internal.Transport
{
	internal sealed class PipeTransportChannelFactory : ITransportChannelFactory
	{
	    /// <summary>
	    /// Pipe name passed to NamedPipeClientStream, with "." as the server name, so only local
	    /// pipes are reached.
	    /// </summary>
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

	        // Declared before it is assigned so the cancellation callback can capture the variable
	        // and abort this thread.
	        Thread thread = null;

	        thread = new Thread(() =>
	                                {
	                                    try
	                                    {
	                                        NamedPipeClientStream clientStream = new NamedPipeClientStream(".", _endpoint, PipeDirection.InOut,
	                                                                                                   PipeOptions.Asynchronous | PipeOptions.WriteThrough);

	                                        // detect cancellation and cancel, if cancel requested
	                                        using (cancellationToken.Register(() =>
	                                                                              {
	                                                                                  Log.InfoFormat("Cancelling connection");

	                                                                                  clientStream.Close();
	                                                                                  clientStream.Dispose();
	                                                                                  // Abort raises ThreadAbortException on the connect
	                                                                                  // thread, which breaks it out of a blocking Connect
	                                                                                  // and lands in the catch below.
	                                                                                  thread.Abort();
	                                                                              }))
	                                        {
	                                            // Connect with no timeout blocks until a server is
	                                            // listening on the pipe.
	                                            clientStream.Connect();
	                                            // NamedPipeClientStream only accepts a ReadMode
	                                            // change once connected, so this must follow
	                                            // Connect.
	                                            clientStream.ReadMode = PipeTransmissionMode.Message;

	                                            // Setting the result inside the using means the
	                                            // registration is disposed right after, so a later
	                                            // cancellation no longer closes the stream the
	                                            // caller now holds.
	                                            connectCompletion.TrySetResultWithBackgroundContinuations(clientStream);
	                                        }
	                                    }
	                                    catch (ThreadAbortException)
	                                    {
	                                        Log.Info("Connection thread aborted");
	                                        connectCompletion.TrySetCanceledWithBackgroundContinuations();
	                                        // Without ResetAbort the abort would be raised again
	                                        // at the end of this catch; this lets the thread end
	                                        // normally after the task is marked cancelled.
	                                        Thread.ResetAbort();
	                                    }
	                                    catch (Exception ex)
	                                    {
	                                        // Any other failure faults the returned task instead
	                                        // of escaping the thread.
	                                        connectCompletion.TrySetExceptionWithBackgroundContinuations(ex);
	                                    }
	                                });
	        // A background thread does not keep the process alive while a connect is still
	        // waiting.
	        thread.IsBackground = true;
	        thread.Start();

	        return connectCompletion.Task;
	    }

	    private static readonly ILog Log = LogManager.GetCurrentClassLogger();
	}
}
