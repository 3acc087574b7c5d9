// Stand-in for the Plexus library: Plexus.Channels, the readable/writable message channels that
// streaming calls use (an unbounded buffered channel and the extensions the code calls).
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Plexus.Channels
{
    public interface IReadableChannel<T>
    {
        Task Completion { get; }
        bool TryRead(out T item);
        Task<bool> WaitReadAvailableAsync(CancellationToken cancellationToken = default);
    }

    public interface IWritableChannel<in T>
    {
        Task Completion { get; }
        bool TryWrite(T item);
        Task<bool> WaitWriteAvailableAsync(CancellationToken cancellationToken = default);
        bool TryComplete();
        bool TryTerminate(Exception error = null);
    }

    public interface IChannel<T>
    {
        IReadableChannel<T> In { get; }
        IWritableChannel<T> Out { get; }
    }

    /// <summary>Unbounded channel: writes never wait; reads wait for an item or the end.</summary>
    public sealed class BufferedChannel<T> : IChannel<T>, IReadableChannel<T>, IWritableChannel<T>
    {
        private readonly object _sync = new object();
        private readonly Queue<T> _items = new Queue<T>();
        private readonly TaskCompletionSource<bool> _completion = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        private TaskCompletionSource<bool> _readAvailable = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        private bool _writeClosed;
        private Exception _error;

        public IReadableChannel<T> In => this;
        public IWritableChannel<T> Out => this;
        public Task Completion => _completion.Task;

        public bool TryWrite(T item)
        {
            lock (_sync)
            {
                if (_writeClosed)
                {
                    return false;
                }
                _items.Enqueue(item);
                _readAvailable.TrySetResult(true);
                return true;
            }
        }

        public Task<bool> WaitWriteAvailableAsync(CancellationToken cancellationToken = default)
        {
            lock (_sync)
            {
                return Task.FromResult(!_writeClosed);
            }
        }

        public bool TryComplete() => Close(null);

        public bool TryTerminate(Exception error = null) => Close(error ?? new OperationCanceledException());

        private bool Close(Exception error)
        {
            lock (_sync)
            {
                if (_writeClosed)
                {
                    return false;
                }
                _writeClosed = true;
                _error = error;
                if (error != null)
                {
                    _items.Clear();
                }
                _readAvailable.TrySetResult(true);
                CompleteIfDrained();
                return true;
            }
        }

        public bool TryRead(out T item)
        {
            lock (_sync)
            {
                if (_items.Count == 0)
                {
                    item = default(T);
                    return false;
                }
                item = _items.Dequeue();
                if (_items.Count == 0 && !_writeClosed)
                {
                    _readAvailable = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                }
                CompleteIfDrained();
                return true;
            }
        }

        public async Task<bool> WaitReadAvailableAsync(CancellationToken cancellationToken = default)
        {
            Task<bool> wait;
            lock (_sync)
            {
                if (_items.Count > 0)
                {
                    return true;
                }
                if (_writeClosed)
                {
                    if (_error != null)
                    {
                        throw _error;
                    }
                    return false;
                }
                wait = _readAvailable.Task;
            }
            var cancelled = new TaskCompletionSource<bool>();
            using (cancellationToken.Register(() => cancelled.TrySetCanceled()))
            {
                await Task.WhenAny(wait, cancelled.Task).ConfigureAwait(false);
            }
            cancellationToken.ThrowIfCancellationRequested();
            return await WaitReadAvailableAsync(cancellationToken).ConfigureAwait(false);
        }

        private void CompleteIfDrained()
        {
            if (_writeClosed && _items.Count == 0)
            {
                if (_error != null)
                {
                    _completion.TrySetException(_error);
                }
                else
                {
                    _completion.TrySetResult(true);
                }
            }
        }
    }

    public static class ChannelExtensions
    {
        public static bool IsCompleted<T>(this IReadableChannel<T> channel) => channel.Completion.IsCompleted;

        public static async Task WriteAsync<T>(this IWritableChannel<T> channel, T item, CancellationToken cancellationToken = default)
        {
            while (!channel.TryWrite(item))
            {
                if (!await channel.WaitWriteAvailableAsync(cancellationToken).ConfigureAwait(false))
                {
                    throw new InvalidOperationException("The channel is completed and takes no more items");
                }
            }
        }

        public static async Task<T> ReadAsync<T>(this IReadableChannel<T> channel, CancellationToken cancellationToken = default)
        {
            T item;
            while (!channel.TryRead(out item))
            {
                if (!await channel.WaitReadAvailableAsync(cancellationToken).ConfigureAwait(false))
                {
                    throw new OperationCanceledException("The channel is completed");
                }
            }
            return item;
        }

        /// <summary>As below; complete runs when the channel ends, and terminate (if given) takes its
        /// fault instead of the returned task.</summary>
        public static async Task ConsumeAsync<T>(this IReadableChannel<T> channel, Action<T> handle, CancellationToken cancellationToken = default,
            Func<Task> complete = null, Func<Exception, Task> terminate = null)
        {
            try
            {
                await channel.ConsumeAsync(item => { handle(item); return Task.FromResult(true); }, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception e) when (terminate != null)
            {
                await terminate(e).ConfigureAwait(false);
                return;
            }
            if (complete != null)
            {
                await complete().ConfigureAwait(false);
            }
        }

        /// <summary>Writes each item, converted, to another channel, and ends that channel as this one ends.</summary>
        internal static async void Forward<TIn, TOut>(this IReadableChannel<TIn> channel, IWritableChannel<TOut> target, Func<TIn, TOut> convert, CancellationToken cancellationToken)
        {
            try
            {
                await channel.ConsumeAsync(item => target.WriteAsync(convert(item), cancellationToken), cancellationToken).ConfigureAwait(false);
                target.TryComplete();
            }
            catch (Exception e)
            {
                target.TryTerminate(e);
            }
        }

        /// <summary>Handles every item until the channel completes; ends with the channel's fault.</summary>
        public static async Task ConsumeAsync<T>(this IReadableChannel<T> channel, Func<T, Task> handle, CancellationToken cancellationToken = default)
        {
            while (await channel.WaitReadAvailableAsync(cancellationToken).ConfigureAwait(false))
            {
                while (channel.TryRead(out var item))
                {
                    await handle(item).ConfigureAwait(false);
                }
            }
            await channel.Completion.ConfigureAwait(false);
        }
    }
}
