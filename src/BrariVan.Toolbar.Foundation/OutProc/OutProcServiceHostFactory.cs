/*
 * Hosts one service object for the contract T on a named-pipe endpoint taken from the config. It
 * returns an IOutProcServiceHost whose Dispose shuts the host down. CreateBinding is shared with
 * InteropAdapter, so client and host agree on transport and limits.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.OutProc
{
    /// <summary>
    /// Opens a WCF host over named pipes at the config's address; the given instance serves every
    /// call on the contract T.
    /// </summary>
    public class OutProcServiceHostFactory : IOutProcServiceHostFactory
    {
        private static readonly ILog Log = LogManager.GetLogger<OutProcServiceHostFactory>();

        /// <summary>
        /// Both ends of an out-of-process channel use this binding.
        /// </summary>
        internal static Binding CreateBinding()
        {
            // No transport security, and message and reader quotas at int.MaxValue so large
            // payloads are not rejected by the default limits; changing these on one side only
            // breaks calls between the two processes.
            return new NetNamedPipeBinding(NetNamedPipeSecurityMode.None)
            {
                MaxReceivedMessageSize = int.MaxValue,
                ReaderQuotas = { MaxArrayLength = int.MaxValue, MaxStringContentLength = int.MaxValue }
            };
        }

        public IOutProcServiceHost Open<T>(IOutProcServiceHostConfig config, T serviceInstance)
            where T : class
        {
            Log.InfoFormat("Opening {0} host at {1}", typeof(T).Name, config.Address);
            // The instance itself is handed to ServiceHost, so every call reaches this one object
            // rather than a new one per call.
            var host = new ServiceHost(serviceInstance);
            try
            {
                host.AddServiceEndpoint(typeof(T), CreateBinding(), config.Address);
                host.Open();
                return new OutProcServiceHost(config, host);
            }
            catch
            {
                // A host that failed to add its endpoint or to open is aborted so it keeps no
                // pipe, and the caller still gets the original exception.
                host.Abort();
                throw;
            }
        }

        private sealed class OutProcServiceHost : IOutProcServiceHost
        {
            private readonly ServiceHost _host;

            public OutProcServiceHost(IOutProcServiceHostConfig config, ServiceHost host)
            {
                Config = config;
                _host = host;
            }

            public IOutProcServiceHostConfig Config { get; }

            public void Dispose()
            {
                try
                {
                    // Close lets calls in progress finish; if it throws, Abort tears the host down
                    // anyway.
                    _host.Close();
                }
                catch (Exception e)
                {
                    Log.Warn("Closing the service host failed; aborting it", e);
                    _host.Abort();
                }
            }
        }
    }
}
