/*
 * Reports whether multi-machine interop is allowed by checking the "am_use_multi_machine_interop"
 * permission in the "AppMarket" entitlements.
 */
namespace BrariVan.Toolbar.Foundation.Model.Synapse.MultiMachine
{
    using System;
    using System.Threading.Tasks;

    using global::Common.Logging;
    using Entitlements;

    internal sealed class MultiMachineInteropPermissionProvider : IMultiMachineInteropPermissionProvider
    {
        private static readonly ILog Log = LogManager.GetLogger<MultiMachineInteropPermissionProvider>();

        private readonly Func<IEntitlementsService> _entitlementsServiceFactory;

        public MultiMachineInteropPermissionProvider(Func<IEntitlementsService> entitlementsServiceFactory)
        {
            _entitlementsServiceFactory = entitlementsServiceFactory;
        }

        /// <summary>
        /// The entitlements service is taken from the factory on each check rather than held by
        /// this provider.
        /// </summary>
        public async Task<bool> IsEnabled()
        {
            Log.Info("Checking for multi-machine interop permissions");
            return
                await
                _entitlementsServiceFactory()
                .IsPermissionSetSafe("AppMarket", "am_use_multi_machine_interop");
        }
    }
}
