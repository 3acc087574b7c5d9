/*
 * Talks to a Magneto bundle's ambassador service through a WCF channel operation provider. One
 * call checks whether the service is available, and another asks the bundle to launch an entry
 * point. The bundle name is used only in log messages.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Logging;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Core.Wcf.Infrastructure;
using GarlaTro.Magneto.Ambassador.Contracts.Wcf;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Bundle.Wcf
{
    internal class MagnetoAmbassadorClient : IMagnetoAmbassadorClient
    {
        private static readonly ILog Log = LogManager.GetLogger<MagnetoAmbassadorClient>();
        private readonly IChannelOperationProvider<IMagnetoAmbassadorService> _ambassadorChannelProvider;
        private readonly string _bundleName;

        public MagnetoAmbassadorClient(IChannelOperationProvider<IMagnetoAmbassadorService> ambassadorChannelProvider,
            string bundleName)
        {
            _ambassadorChannelProvider = ambassadorChannelProvider;
            _bundleName = bundleName;
        }

        /// <summary>
        /// Any exception from the channel call is logged at Info level and turned into false, so
        /// callers get an availability answer rather than an error.
        /// </summary>
        public bool IsAvailable()
        {
            try
            {
                return _ambassadorChannelProvider.Get(s => s.IsAvailable());
            }
            catch (Exception ex)
            {
                Log.Info($"WCF Ambassador is not available in bundle '{_bundleName}'. {ex.Message}");
                return false;
            }
        }

        public async Task<UiKey> LaunchEntryPoint(UiKey entryPointKey, UiKey entryPointInstanceId,
            string serializedInnerState)
        {
            Log.Info(
                $"Launching EntryPoint with WCF. Bundle: {_bundleName}, EntryPointKey: {entryPointKey}, EntryPointInstanceId: {entryPointInstanceId}");

            var dto = new LaunchEntryPointDto
            {
                EntryPointInstanceId = entryPointInstanceId,
                EntryPointKey = entryPointKey,
                SerializedInnerState = serializedInnerState
            };

            // FromAsync adapts the service's Begin/End pair to a Task, passing dto as the call
            // argument and null as the state. The UiKey returned by EndLaunchEntryPointAsync is
            // the result, and TimeoutAfter is applied to that task with a five-minute limit.
            return await _ambassadorChannelProvider.Get(s =>
                    Task.Factory.FromAsync(s.BeginLaunchEntryPointAsync, s.EndLaunchEntryPointAsync, dto, null))
                .TimeoutAfter(TimeSpan.FromMinutes(5));
        }
    }
}
