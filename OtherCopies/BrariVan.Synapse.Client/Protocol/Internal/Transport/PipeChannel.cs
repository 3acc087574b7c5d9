/*
 * Carries whole byte messages both ways over a pipe stream supplied later through Initialize,
 * which must run before any read or write because every step checks the stream's connection.
 * ReadMessage gathers chunks into one array until the stream marks the message complete, and
 * WriteMessage sends one array as a single write. Both first take a disposable from _disposer and
 * combine the caller's token with the disposer's token, so cancelling the disposer's token also
 * cancels pending I/O. Loss of connection becomes TransportChannelDisconnectedException and is
 * reported through Disconnected.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using Nito.AsyncEx;

namespace BrariVan.Synapse.Client.Protocol.Internal.Transport
{
    /// <summary>
    /// Communication channel over a Named Pipe.
    /// </summary>
    internal class PipeChannel : ITransportChannel, IAsyncDisposable, IDisposable
    {
        private static readonly ILog Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Static, so every channel queues its stream calls on this one scheduler; only the call
        /// that starts ReadAsync or WriteAsync is queued here, and the inner task is unwrapped onto
        /// the default scheduler.
        /// </summary>
        private static readonly TaskScheduler SingleThreadTaskScheduler = new SingleThreadTaskScheduler("PIPE");

        private readonly Disposer _disposer;
        private PipeStream _pipeStream;

        /// <summary>
        /// Receives each chunk of an incoming message; a 200000-byte message arrives as reads of
        /// 80000, 80000 and 40000 bytes, appended in order.
        /// </summary>
        private readonly byte[] _readBuffer = new byte[80000];

        /// <summary>
        /// Replays its last notification to late subscribers: either the disconnect error from
        /// ThrowIfDisconnected, or the channel itself followed by completion from OnDisposed.
        /// </summary>
        private readonly ReplaySubject<ITransportChannel> _disconnectedSubject = new ReplaySubject<ITransportChannel>(1);

        public PipeChannel()
        {
            _disposer = new Disposer(this, OnDisposed);
        }

        public IObservable<ITransportChannel> Disconnected
        {
            get { return _disconnectedSubject; }
        }

        public async Task<byte[]> ReadMessage(CancellationToken cancellationToken)
        {
            using (await _disposer.AccureDisposableLockAsync(cancellationToken))
            using (var combinedCancellation = cancellationToken.Combine(_disposer.CancellationToken))
            {
                try
                {
                    ThrowIfDisconnected();

                    Log.Trace("Start receiving pipe message");
                    using (var messageStream = new MemoryStream())
                    {
                        while (true)
                        {
                            int read = await Read(combinedCancellation.Token).ConfigureAwait(false);
                            ThrowIfDisconnected();

                            await messageStream.WriteAsync(_readBuffer, 0, read, combinedCancellation.Token).ConfigureAwait(false);
                            // Both conditions are needed: a zero-byte read does not end the
                            // message even when IsMessageComplete is true, so the loop keeps
                            // reading until a non-empty chunk closes it.
                            if (_pipeStream.IsMessageComplete && read != 0) break;
                        }
                        ThrowIfDisconnected();

                        Log.Trace("Pipe message received");

                        return messageStream.ToArray();
                    }
                }
                catch (TransportChannelDisconnectedException)
                {
                    throw;
                }
                catch (OperationCanceledException)
                {
                    Log.Warn("Read cancelled");
                    throw;
                }
                catch (Exception exception)
                {
                    // A failure while the pipe is no longer connected is rethrown as the
                    // disconnect exception wrapping the original; otherwise the original exception
                    // propagates unchanged.
                    ThrowIfDisconnected(exception);
                    throw;
                }
            }
        }

        public async Task WriteMessage(byte[] buffer, CancellationToken cancellationToken)
        {
            using (await _disposer.AccureDisposableLockAsync(cancellationToken))
            {
                ThrowIfDisconnected();

                try
                {
                    using (var combinedCancellation = cancellationToken.Combine(_disposer.CancellationToken))
                    {
                        Log.Trace("Start sending pipe message");
                        await Write(buffer, combinedCancellation.Token).ConfigureAwait(false);
                        ThrowIfDisconnected();

                        Log.Trace("Pipe message sent");
                    }
                }
                catch (TransportChannelDisconnectedException)
                {
                    throw;
                }
                catch (OperationCanceledException)
                {
                    Log.Warn("Write cancelled");
                    throw;
                }
                catch (Exception exception)
                {
                    ThrowIfDisconnected(exception);
                    throw;
                }
            }
        }

        public void Dispose()
        {
            _disposer.Dispose();
        }

        public async Task DisposeAsync()
        {
            await _disposer.DisposeAsync().ConfigureAwait(false);
        }

        internal async Task Initialize(Func<Task<PipeStream>> pipeStreamFactory)
        {
            // A second call keeps the first stream and never invokes the new factory.
            if (_pipeStream != null) return;

            _pipeStream = await pipeStreamFactory().ConfigureAwait(false);
            _disposer.AddResource(_pipeStream);
        }

        private Task<int> Read(CancellationToken cancellationToken)
        {
            // Checked before queuing so an already cancelled token fails at once instead of
            // starting a read.
            cancellationToken.ThrowIfCancellationRequested();

            return Task.Factory
                .StartNew(() => _pipeStream.ReadAsync(_readBuffer, 0, _readBuffer.Length, cancellationToken),
                          cancellationToken,
                          TaskCreationOptions.None,
                          SingleThreadTaskScheduler)
                .Unwrap(TaskScheduler.Default)
                .WithBackgroundContinuations()
                .WithWaitCancellation(cancellationToken);
        }

        private Task Write(byte[] buffer, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            return Task.Factory
                .StartNew(() => _pipeStream.WriteAsync(buffer, 0, buffer.Length, cancellationToken),
                          cancellationToken,
                          TaskCreationOptions.None,
                          SingleThreadTaskScheduler)
                .Unwrap(TaskScheduler.Default)
                .WithBackgroundContinuations()
                .WithWaitCancellation(cancellationToken);
        }

        private void ThrowIfDisconnected(Exception innerException = null)
        {
            if (!_pipeStream.IsConnected)
            {
                var exception = new TransportChannelDisconnectedException("Pipe disconnected unexpectedly", innerException);
                // The error reaches subscribers only while the disposer's token is not cancelled,
                // so a disconnect seen during disposal is still thrown to the caller but
                // Disconnected is left to OnDisposed.
                if (!_disposer.CancellationToken.IsCancellationRequested) _disconnectedSubject.OnError(exception);
                throw exception;
            }
        }

        private void OnDisposed()
        {
            _disconnectedSubject.OnNext(this);
            _disconnectedSubject.OnCompleted();
        }
    }
}
