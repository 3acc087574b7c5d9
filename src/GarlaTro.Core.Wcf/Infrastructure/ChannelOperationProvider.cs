/*
 * Creates client channel factories for one contract type with a fixed address and binding, and
 * wraps each factory in a disposable operation. CreateOperation builds a new ChannelFactory on
 * every call, attaches the correlation id endpoint behavior, and gives ownership of the factory to
 * the returned ChannelOperation. The caller gets channels through GetService and must dispose the
 * operation. Disposing closes and then aborts the factory, and no exception escapes.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using Common.Logging;
using BrariVan.Common;
using GarlaTro.Contracts.Logging;

namespace GarlaTro.Core.Wcf.Infrastructure
{
    public class ChannelOperationProvider<T> : IChannelOperationProvider<T>
    {
        private class ChannelOperation<TChannel> : IChannelOperation<TChannel>
        {
            private readonly ILog _logger;
            private readonly ChannelFactory<TChannel> _serviceChannelFactory;

            public ChannelOperation(ChannelFactory<TChannel> serviceChannelFactory, ILog logger)
            {
                Guard.ArgumentIsNotNull(serviceChannelFactory, "serviceChannelFactory");
                Guard.ArgumentIsNotNull(logger, "logger");
                _serviceChannelFactory = serviceChannelFactory;
                _logger = logger;
            }

            public TChannel GetService()
            {
                return _serviceChannelFactory.CreateChannel();
            }

            /// <summary>
            /// Close is tried first. A CommunicationException is logged as info, and a repeated
            /// dispose (ObjectDisposedException) is logged as a warning. Any other exception from
            /// Close, and anything thrown by Abort or the logger, is swallowed by the outer catch,
            /// so Dispose never throws.
            /// </summary>
            public void Dispose()
            {
                try
                {
                    try
                    {
                        try
                        {
                            _serviceChannelFactory.Close();
                        }
                        catch (CommunicationException communicationException)
                        {
                            _logger.InfoFormat("Communication error on disposing channel of type - {0} with message - {1}", typeof(T).FullName, communicationException.Message);
                        }
                        catch (ObjectDisposedException)
                        {
                            _logger.WarnFormat("Channel of type - {0} is being disposed more than once", typeof(T).FullName);
                        }
                    }
                    finally
                    {
                        // Abort runs after Close in every case, so a factory whose Close failed or
                        // timed out is still torn down.
                        _serviceChannelFactory.Abort();
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private readonly string _address;
        private readonly Binding _binding;
        private readonly ILogContextProvider _logContextProvider;
        private readonly ILog _logger = LogManager.GetLogger("GarlaTro");

        public ChannelOperationProvider(string address, Binding binding, ILogContextProvider logContextProvider)
        {
            Guard.ArgumentIsNotNull(address, "address");
            Guard.ArgumentIsNotNull(binding, "binding");

            _address = address;
            _binding = binding;
            _logContextProvider = logContextProvider;
        }

        public IChannelOperation<T> CreateOperation()
        {
            _logger.TraceFormat("Channel of type {0} is created with address {1}", typeof(T).FullName, _address);
            // Each operation gets its own factory, so operations share no channel state; only the
            // binding instance and the log context provider are reused.
            var channelFactory = new ChannelFactory<T>(_binding)
            {
                Endpoint =
                {
                    Address = new EndpointAddress(_address),
                    EndpointBehaviors = { new PropagateCorrelationIdBehavior(_logContextProvider) }
                }
            };
            return new ChannelOperation<T>(channelFactory, _logger);
        }
    }
}
