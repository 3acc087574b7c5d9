/*
 * Supplies the identity of a single multi-process host ambassador and maps its components to entry
 * points. The application and bundle ids are static and built once from a new Guid, while each
 * manager instance has its own instance id. TryGetEntryPoint resolves only components of that
 * instance whose root region is the desktop or the work area.
 */
using System;
using System.Collections.Concurrent;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity.Builders;
using GarlaTro.Magneto.Ambassador.Contracts;
using GarlaTro.Magneto.MissionControl.Contracts;
using GarlaTro.Magneto.MissionControl.UI;
using GarlaTro.UI.Modularity;

namespace GarlaTro.Magneto.MissionControl.AmbassadorIntegration
{
    internal sealed class MultiProcHostAmbassadorManager :
        IMultiProcHostAmbassadorManager,
        IUiComponentEntryPointSource
    {
        /// <summary>
        /// Static, so every manager in the process shares these ids, and each run of the process
        /// gets new values from the Guid.
        /// </summary>
        private static readonly string MultiProcHostAppId = string.Format("MultiProcHostAmbassadorApp-{0}", Guid.NewGuid());
        private static readonly string MultiProcHostBundleId = string.Format("MultiProcHostBundle-{0}", Guid.NewGuid());

        private readonly IUiRepository _uiRepository;
        private readonly string _ambaddadorAppInstanceId;

        public MultiProcHostAmbassadorManager(IUiRepository uiRepository)
        {
            Guard.ArgumentIsNotNull(uiRepository, nameof(uiRepository));

            _uiRepository = uiRepository;
            _ambaddadorAppInstanceId = string.Format("MultiProcInstance-{0}", Guid.NewGuid());
        }

        public DesktopShellApplicationInstanceDto MultiProcHostAmbassadorInstanceDescriptor
        {
            get
            {
                // A new DTO on each read, pairing the shared application id with this manager's
                // instance id.
                return new DesktopShellApplicationInstanceDto(MultiProcHostAppId, _ambaddadorAppInstanceId);
            }
        }

        public string MultiProcHostProcessBundleId
        {
            get
            {
                return MultiProcHostBundleId;
            }
        }

        public bool TryGetEntryPoint(string applicationInstanceId, IAmbassadorComponentDescriptor descriptor, out DesktopShellApplicationEntryPointInstanceDto entryPoint)
        {
            entryPoint = null;

            // Components of any other application instance yield false and a null entryPoint.
            if (_ambaddadorAppInstanceId != applicationInstanceId)
            {
                return false;
            }

            if (descriptor.RootRegionKey != DesktopRegionBuilder.Key &&
                descriptor.RootRegionKey != WorkAreaRegionBuilder.Key )
            {
                return false;
            }
            
            // The entry point id is the component's factory key, and its instance id is the
            // correlation id, both as strings.
            entryPoint = new DesktopShellApplicationEntryPointInstanceDto(MultiProcHostAmbassadorInstanceDescriptor, new DesktopShellEntryPointInstanceDto(descriptor.FactoryKey.ToString(), descriptor.CorrelationId.ToString()));
            return true;
        }
    }
}
