/*
 * Keeps one ambassador proxy per application bundle, created on demand and found by instance id,
 * application id or bundle. Two dictionaries share the lock on _ambassadors: one maps instance id
 * to proxy, the other maps bundle id to instance id. The bundle mapping decides which instance id
 * a new request gets, so callers for any application in the same bundle receive the existing
 * proxy. Shutdown notices are forwarded to the proxy, which keeps its entry.
 */
using GarlaTro.Magneto.MissionControl.Contracts;
using GarlaTro.Magneto.MissionControl.UI;
using BrariVan.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Logging;

namespace GarlaTro.Magneto.MissionControl.AmbassadorIntegration
{
    internal sealed class AmbassadorRepository : IAmbassadorRepository
    {
        private readonly IFactory<string, DesktopShellApplicationInstanceDto, IAmbassadorControllerProxy> _proxyFactory;
        private readonly IMultiProcHostAmbassadorManager _multiProcHostAmbassadorManager;
        private readonly IMetadataRepository _metadataRepository;

        /// <summary>
        /// Maps instance id to proxy. Nothing in this class removes entries, so a proxy outlives
        /// its application's shutdown and is reused on the next request.
        /// </summary>
        private readonly Dictionary<string, IAmbassadorControllerProxy> _ambassadors
            = new Dictionary<string, IAmbassadorControllerProxy>();

        /// <summary>
        /// Keyed by bundle id, giving the instance id that serves that bundle. The lock on
        /// _ambassadors also guards this dictionary.
        /// </summary>
        private readonly Dictionary<string, string> _ambassadorToBundles
            = new Dictionary<string, string>();

        private static readonly ILog Logger = LogManager.GetLogger<AmbassadorRepository>();

        public AmbassadorRepository(IFactory<string, DesktopShellApplicationInstanceDto, IAmbassadorControllerProxy> proxyFactory, IMultiProcHostAmbassadorManager multiProcHostAmbassadorManager, IMetadataRepository metadataRepository)
        {
            Guard.ArgumentIsNotNull(proxyFactory, nameof(proxyFactory));
            Guard.ArgumentIsNotNull(metadataRepository, nameof(metadataRepository));
            _proxyFactory = proxyFactory;
            _multiProcHostAmbassadorManager = multiProcHostAmbassadorManager;
            _metadataRepository = metadataRepository;
        }

        public bool TryGetAmbassador(string applicationInstanceId, out IAmbassadorControllerProxy ambassador)
        {
            lock (_ambassadors)
            {
                return _ambassadors.TryGetValue(applicationInstanceId, out ambassador);
            }
        }

        /// <summary>
        /// Resolves the application to its bundle outside the lock, then follows bundle to instance
        /// id to proxy. It returns false if either step misses, leaving ambassador null.
        /// </summary>
        public bool TryGetAmbassadorByApplicationId(string applicationId, out IAmbassadorControllerProxy ambassador)
        {
            ambassador = null;
            string bundleId = _metadataRepository.GetApplicationBundleId(applicationId);

            string applicationState;

            lock (_ambassadors)
            {
                return _ambassadorToBundles.TryGetValue(bundleId, out applicationState)
                    && _ambassadors.TryGetValue(applicationState, out ambassador);
            }
        }

        public IAmbassadorControllerProxy[] GetAmbassadors()
        {
            lock (_ambassadors)
            {
                return _ambassadors.Values.ToArray();
            }
        }

        /// <summary>
        /// Goes through the normal path, so an instance already mapped to the host's bundle takes
        /// precedence over the host descriptor's own instance id.
        /// </summary>
        public IAmbassadorControllerProxy GetOrCreateMultiProcHostAmbassador()
        {
            return this.GetOrCreateAmbassador(_multiProcHostAmbassadorManager.MultiProcHostAmbassadorInstanceDescriptor);
        }

        public void OnApplicationShutdown(DesktopShellApplicationInstanceDto descriptor)
        {
            Guard.ArgumentIsNotNull(descriptor, nameof(descriptor));
            lock (_ambassadors)
            {
                IAmbassadorControllerProxy proxy;
                if (_ambassadors.TryGetValue(descriptor.ApplicationInstanceId, out proxy))
                {
                    Logger.InfoFormat("Mission control removed an application bundle {0}.", descriptor);
                    // The proxy is notified while the repository lock is held, so other lookups
                    // wait until it returns. Its entry stays in place for later requests.
                    proxy.OnApplicationShutdownCompleted();
                }
                else
                {
                    Logger.InfoFormat("Mission control did not shutdown an application bundle {0}. App not found", descriptor);
                }
            }
        }


        /// <summary>
        /// Only validates the argument; nothing is recorded when a shutdown begins.
        /// </summary>
        public void OnBeginApplicationShutdown(DesktopShellApplicationInstanceDto descriptor)
        {
            Guard.ArgumentIsNotNull(descriptor, nameof(descriptor));
        }

        public IAmbassadorControllerProxy GetOrCreateAmbassador(DesktopShellApplicationInstanceDto descriptor)
        {
            Guard.ArgumentIsNotNull(descriptor, nameof(descriptor));
            return GetOrCreateAmbassador(descriptor.ApplicationId, descriptor.ApplicationInstanceId);
        }

        public IAmbassadorControllerProxy GetOrCreateAmbassador(string applicationId)
        {
            Guard.ArgumentIsNotEmpty(applicationId, nameof(applicationId));
            return GetOrCreateAmbassador(applicationId, null);
        }

        /// <summary>
        /// The descriptor is built before the lookup but used only when a proxy is created; an
        /// existing proxy keeps the descriptor it was created with. Example: applications A and B
        /// share bundle X. The first call for A creates instance X-guid, and a later call for B
        /// maps through X to the same instance id and returns A's proxy.
        /// </summary>
        public IAmbassadorControllerProxy GetOrCreateAmbassador(string applicationId, string proposedInstanceId)
        {

            string bundleId = _metadataRepository.GetApplicationBundleId(applicationId);

            lock (_ambassadors)
            {
                string applicationInstanceId = GetApplicationInstanceId(bundleId, proposedInstanceId);
                DesktopShellApplicationInstanceDto applicationInstance = new DesktopShellApplicationInstanceDto(applicationId, applicationInstanceId);

                IAmbassadorControllerProxy proxy;
                if (!_ambassadors.TryGetValue(applicationInstanceId, out proxy))
                {
                    Logger.InfoFormat("Create ambassador (bundleId={0}, app={1})", bundleId, applicationInstance);
                    proxy = _proxyFactory.Create(bundleId, applicationInstance);
                    _ambassadors[applicationInstanceId] = proxy;
                    _ambassadorToBundles[bundleId] = applicationInstanceId;
                }
                return proxy;
            }
        }

        /// <summary>
        /// Order of preference: the instance already serving the bundle, then the caller's proposed
        /// id, then a new id made of the bundle id, a dash and a fresh Guid.
        /// </summary>
        private string GetApplicationInstanceId(string bundleId, string applicationInstanceId)
        {
            string actualInstanceId;

            if (_ambassadorToBundles.TryGetValue(bundleId, out actualInstanceId))
            {
                return actualInstanceId;
            }

            // We cannot generate new ids for applications
            if (!string.IsNullOrEmpty(applicationInstanceId))
            {
                return applicationInstanceId;
            }

            return bundleId + "-" + Guid.NewGuid();
        }

    }
}
