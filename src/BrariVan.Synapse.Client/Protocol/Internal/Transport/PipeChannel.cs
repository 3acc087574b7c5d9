/*
 * Adapts a message-mode PipeStream to ITransportChannel. ReadMessage builds one pipe message from
 * reads of up to 80000 bytes, and WriteMessage sends one buffer as one message. Both methods hold
 * the lock from _disposer for the whole operation and combine the caller's token with the
 * disposer's token. This means disposing the channel also cancels pending I/O. Begin/End pipe
 * calls are started on a shared "PIPE" scheduler. Initialize must run before any read or write,
 * because _pipeStream is dereferenced unchecked. A lost connection surfaces as
 * TransportChannelDisconnectedException and faults Disconnected. Disposal instead emits the
 * channel and completes Disconnected.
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
    internal class PipeChannel : ITransportChannel
    {
        /// <summary>
        /// Static, so every PipeChannel starts its pipe calls on this same scheduler.
        /// </summary>
        private static readonly TaskScheduler SingleThreadTaskScheduler = new SingleThreadTaskScheduler("PIPE");
        private static readonly ILog Log = LogManager.GetLogger<PipeChannel>();
        private readonly Disposer _disposer;
        /// <summary>
        /// Buffer size 1 replays the final outcome to subscribers that arrive after the disconnect
        /// or the disposal.
        /// </summary>
        private readonly ReplaySubject<ITransportChannel> _disconnectedSubject = new ReplaySubject<ITransportChannel>(1);
        /// <summary>
        /// Shared by every read on this channel. Each chunk is copied into the MemoryStream before
        /// the next Read overwrites it.
        /// </summary>
        private readonly byte[] _readBuffer = new byte[80000];

        private PipeStream? _pipeStream;

        public PipeChannel()
        {
            _disposer = new Disposer(this, OnDisposed);
        }

        public IObservable<ITransportChannel> Disconnected => _disconnectedSubject;

        public async Task<byte[]> ReadMessage(CancellationToken cancellationToken)
        {
            using (await _disposer.AccureDisposableLockAsync(cancellationToken))
            {
                // The combined token fires on either caller cancellation or disposal, so a read
                // blocked on the pipe is released by DisposeAsync.
                using (var combinedCancellation = cancellationToken.Combine(_disposer.CancellationToken))
                {
                    ThrowIfDisconnected();

                    try
                    {
                        Log.Trace("Start receiving pipe message");
                        using (var stream = new MemoryStream())
                        {
                            int readCount;
                            // Message mode example: a 200000-byte message arrives as reads of
                            // 80000, 80000 and 40000 bytes. IsMessageComplete becomes true only
                            // after the third read, so the result is 200000 bytes. A zero-byte
                            // read never ends the loop.
                            do
                            {
                                readCount = await Read(combinedCancellation.Token).ConfigureAwait(false);

                                // Checked after every read, so a broken pipe ends the loop with an
                                // exception instead of spinning on zero-byte reads.
                                ThrowIfDisconnected();

                                await stream.WriteAsync(_readBuffer, 0, readCount, combinedCancellation.Token)
                                    .ConfigureAwait(false);
                            } while (!_pipeStream!.IsMessageComplete || readCount == 0);

                            ThrowIfDisconnected();

                            Log.Trace("Pipe message received");
                            return stream.ToArray();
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
                        // Throws TransportChannelDisconnectedException with this error as inner if
                        // the pipe has dropped. Otherwise the original error is rethrown below.
                        ThrowIfDisconnected(exception);
                        throw;
                    }
                }
            }
        }

        public async Task WriteMessage(byte[] buffer, CancellationToken cancellationToken)
        {
            using (await _disposer.AccureDisposableLockAsync(cancellationToken))
            {
                // Here the check comes before the combined token is created, so a write on a
                // dropped pipe never starts.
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
            // Only the first call sets the stream; later calls return without invoking the
            // factory.
            if (_pipeStream != null) return;

            var pipeStream = await pipeStreamFactory.Invoke().ConfigureAwait(false);
            _pipeStream = pipeStream;

            // Registered with _disposer alongside this channel's other disposal work.
            _disposer.AddResource(_pipeStream);
        }

        private Task<int> Read(CancellationToken cancellationToken)
        {
            // An already cancelled token throws here, so no Begin call is ever issued.
            cancellationToken.ThrowIfCancellationRequested();

            // BeginRead fills _readBuffer from offset 0 up to its full 80000-byte length. The
            // returned count tells ReadMessage how many bytes to copy.
            return Task.Factory
                .StartNew(() => AsyncFactory<int>.FromApm<byte[], int, int>(_pipeStream!.BeginRead, _pipeStream.EndRead, _readBuffer, 0, _readBuffer.Length), cancellationToken, TaskCreationOptions.None, SingleThreadTaskScheduler)
                .Unwrap(TaskScheduler.Default)
                .WithBackgroundContinuations()
                .WithWaitCancellation(cancellationToken);
        }

        private Task Write(byte[] buffer, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // The whole buffer goes out in one write; in message transmission mode one write forms
            // one pipe message.
            return Task.Factory
                .StartNew(() => AsyncFactory.FromApm<byte[], int, int>(_pipeStream!.BeginWrite, _pipeStream.EndWrite, buffer, 0, buffer.Length), cancellationToken, TaskCreationOptions.None, SingleThreadTaskScheduler)
                .Unwrap(TaskScheduler.Default)
                .WithBackgroundContinuations()
                .WithWaitCancellation(cancellationToken);
        }

        private void ThrowIfDisconnected(Exception? innerException = null)
        {
            // The only disconnect test is PipeStream.IsConnected, read each time this runs.
            if (!_pipeStream!.IsConnected)
            {
                var exception = new TransportChannelDisconnectedException("Pipe disconnected unexpectedly", innerException);
                // Once disposal has begun, the subject is left for OnDisposed, so disposing never
                // reports an error.
                if (!_disposer.CancellationToken.IsCancellationRequested)
                {
                    _disconnectedSubject.OnError(exception);
                }
                throw exception;
            }
        }

        /// <summary>
        /// If ThrowIfDisconnected already faulted the subject, Rx ignores these calls. Subscribers
        /// therefore see either the error, or this channel followed by completion.
        /// </summary>
        private void OnDisposed()
        {
            _disconnectedSubject.OnNext(this);
            _disconnectedSubject.OnCompleted();
        }
    }
}
