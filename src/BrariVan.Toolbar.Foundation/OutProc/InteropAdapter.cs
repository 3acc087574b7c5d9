/*
 * Base for clients that call a WCF contract T hosted in another process, over the binding
 * OutProcServiceHostFactory.CreateBinding gives. Derived classes pass each call through
 * WrapWcfCall or WrapWcfCallAsync. These take the one shared channel from GetChannel, run the call
 * and, on any exception, hand the channel to OnCallFailed before rethrowing. The channel is
 * created lazily under _sync and kept until it faults or Dispose aborts it together with the
 * factory.
 */
using System;
using System.ServiceModel;
using System.Threading.Tasks;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.OutProc
{
    /// <summary>
    /// Calls the contract T of another process over the out-of-process binding. A channel that
    /// faults is dropped and the next call opens a new one; the failure is logged and rethrown.
    /// </summary>
    public abstract class InteropAdapter<T> : IDisposable
        where T : class
    {
        /// <summary>
        /// Built once from the address; every channel comes from it, so its binding must match the
        /// host's.
        /// </summary>
        private readonly ChannelFactory<T> _channelFactory;
        private readonly object _sync = new object();
        /// <summary>
        /// Shared by all callers; null until the first call and again after a fault, so the next
        /// GetChannel creates a fresh one.
        /// </summary>
        private T _channel;

        protected InteropAdapter(string address)
            : this(new Uri(address, UriKind.Absolute))
        {
        }

        protected InteropAdapter(Uri address)
        {
            // The logger is named after the derived type, so a failure shows which adapter it came
            // from.
            Log = LogManager.GetLogger(GetType());
            _channelFactory = new ChannelFactory<T>(OutProcServiceHostFactory.CreateBinding(), new EndpointAddress(address));
        }

        protected ILog Log { get; }

        protected void WrapWcfCall(Action<T> call)
        {
            // Reuses the generic path; the null result only satisfies the Func signature and is
            // dropped.
            WrapWcfCall<object>(channel =>
            {
                call(channel);
                return null;
            });
        }

        protected TResult WrapWcfCall<TResult>(Func<T, TResult> call)
        {
            var channel = GetChannel();
            try
            {
                return call(channel);
            }
            catch (Exception e)
            {
                OnCallFailed(channel, e);
                throw;
            }
        }

        protected async Task WrapWcfCallAsync(Func<T, Task> call)
        {
            await WrapWcfCallAsync<object>(async channel =>
            {
                await call(channel).ConfigureAwait(false);
                return null;
            }).ConfigureAwait(false);
        }

        protected async Task<TResult> WrapWcfCallAsync<TResult>(Func<T, Task<TResult>> call)
        {
            // The channel is taken before the await, so OnCallFailed checks exactly the channel
            // this call used, even if another call has replaced it meanwhile.
            var channel = GetChannel();
            try
            {
                return await call(channel).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                OnCallFailed(channel, e);
                throw;
            }
        }

        public void Dispose()
        {
            lock (_sync)
            {
                (_channel as ICommunicationObject)?.Abort();
                _channel = null;
            }
            _channelFactory.Abort();
        }

        private T GetChannel()
        {
            lock (_sync)
            {
                return _channel ?? (_channel = _channelFactory.CreateChannel());
            }
        }

        private void OnCallFailed(T channel, Exception e)
        {
            Log.Error($"Call to {typeof(T).Name} at {_channelFactory.Endpoint.Address} failed", e);
            // Only a faulted channel is dropped; an error that leaves the channel usable, such as
            // a fault the service sent back, keeps it for later calls.
            if (((ICommunicationObject)channel).State == CommunicationState.Faulted)
            {
                lock (_sync)
                {
                    // Another call may already have replaced the faulted channel with a new one;
                    // clearing only when it is still the same object keeps that newer channel.
                    if (ReferenceEquals(_channel, channel))
                    {
                        _channel = null;
                    }
                }
                ((ICommunicationObject)channel).Abort();
            }
        }
    }
}
