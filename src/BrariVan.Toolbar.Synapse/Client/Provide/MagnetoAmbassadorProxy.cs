/*
 * Wraps the ambassador proxy of one application instance and turns string arguments into Magneto
 * messages for opening entry points, bringing components to front, shutdown and layout loading.
 * LaunchEntryPoint tries the newer request that carries serialized view state first and falls back
 * to the older entry-point call.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Client;
using BrariVan.Toolbar.Foundation;
using GarlaTro.Magneto;
using GarlaTro.Magneto.Ambassador;
using GarlaTro.UI.Contracts;

namespace BrariVan.Toolbar.Synapse.Client.Provide
{
    [ManualRegistration]
    internal class MagnetoAmbassadorProxy : IMagnetoAmbassadorProxy
    {
        private static readonly ILog Log = LogManager.GetLogger<MagnetoAmbassadorProxy>();

        private readonly IAmbassador1Proxy _proxy;

        public MagnetoAmbassadorProxy(ApplicationInstanceReference instanceReference, IAmbassador1Proxy proxy)
        {
            InstanceReference = instanceReference;
            _proxy = proxy;
        }

        /// <summary>
        /// The connector uses this reference as the key for the instance's consumer.
        /// </summary>
        public ApplicationInstanceReference InstanceReference { get; }

        public async Task LaunchEntryPoint(string entryPointKey, string entryPointInstanceId, string serializedInnerState)
        {
	        // Null or empty state skips the new API entirely, since only the new request carries
	        // state.
	        var needUseOldAPI = string.IsNullOrEmpty(serializedInnerState);
	        if (!needUseOldAPI)
	        {
		        try
		        {
			        var newFormatRequest = OpenViewFromEntryPointRequestMessage1.NewBuilder().SetEntryPoint(EntyPointMessage1.NewBuilder().SetEntryPointKey(ToMessage(entryPointKey)).SetCorrelationId(ToMessage(entryPointInstanceId)).Build()).SetSerializedState(serializedInnerState).Build();
			        // Any exception here, including one from the five-minute timeout, switches to
			        // the old API below, which opens the view without the serialized state.
			        await _proxy.OpenViewFromEntryPoint2(newFormatRequest, TimeSpan.FromMinutes(5)).ConfigureAwait(false);
		        }
		        catch (Exception e)
		        {
			        Log.WarnFormat("Error while opening entry point using new API. Trying old API instead.", e);
			        needUseOldAPI = true;
		        }
	        }


	        if (needUseOldAPI)
	        {
		        var request = EntyPointMessage1.NewBuilder().SetEntryPointKey(ToMessage(entryPointKey)).SetCorrelationId(ToMessage(entryPointInstanceId)).Build();
		        // No explicit timeout is passed here, and failures are not caught, so they reach
		        // the caller.
		        await _proxy.OpenViewFromEntryPoint1(request).ConfigureAwait(false);
	        }
        }

        public async Task BringToFront(string componentId)
        {
            var response = UiKeyMessage1.NewBuilder().SetValue(componentId).Build();
            await _proxy.BringToFront1(response);
        }

        public async Task Shutdown()
        {
            await _proxy.ShutdownApplication1();
        }

        public Task SetAmbassadorLayouts(string[] componentLayouts)
        {
            var response = AmbassadorComponentLayoutCollectionMessage1.NewBuilder().SetItems(componentLayouts).Build();

            // The proxy task is returned directly rather than awaited.
            return _proxy.LoadLayout1(response);        
        }

        /// <summary>
        /// Used for both the entry point key and its correlation id.
        /// </summary>
        private static UiKeyMessage1 ToMessage(string uiKey)
        {
            return UiKeyMessage1.NewBuilder().SetValue(uiKey).Build();
        }

    }
}
