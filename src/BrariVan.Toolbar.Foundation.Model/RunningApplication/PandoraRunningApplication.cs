/*
 * Brings the Pandora main window forward by calling its BringToFront method over Plexus Interop.
 * It falls back to the base window-handle approach when no online provider is found or when any
 * step throws. The work is queued on the thread pool, so the caller returns without waiting for
 * either path.
 */
using System;
using System.Linq;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.Model.Plexus.ClientRepository;
using BrariVan.Toolbar.Foundation.Processes;
using Generated.BrariVan;
using Generated.BrariVan.Pandora;
using Plexus.Interop;

namespace BrariVan.Toolbar.Foundation.Model.RunningApplication
{
    internal sealed class PandoraRunningApplication : OutProcRunningApplication
    {
        private static readonly ILog Log = LogManager.GetLogger<PandoraRunningApplication>();
        private readonly IToolbarClientProvider _toolbarClientProvider;

        public PandoraRunningApplication(IProcess process, ILaunchMessage launchMessage, IToolbarClientProvider toolbarClientProvider) 
            : base(process, launchMessage)
        {
            _toolbarClientProvider = toolbarClientProvider;
        }

        public override void BringToFront()
        {
            TaskHelper.RunOnThreadPool(async () =>
            {
                try
                {
                    var client = await _toolbarClientProvider.GetToolbarClient();

                    // Only providers that are currently online are discovered. The first match is
                    // invoked with an empty protobuf message.
                    var bringToFrontMethods = await client.DiscoveryInvoker.DiscoverOnlineAsync(PandoraService.DefaultDescriptor.BringToFrontMethod);
                    if (bringToFrontMethods.Any())
                    {
                        var bringToFront = bringToFrontMethods.First();
                        await client.CallInvoker.Call(bringToFront, new global::Google.Protobuf.WellKnownTypes.Empty());
                    }
                    else
                    {
                        Log.InfoFormat("Failed to use Plexus to bring Pandora Main Window to the front. Trying to use old method instead.");
                        base.BringToFront();
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, including failing to obtain the client, falls back to the
                    // window-handle path, so the window can still be raised when Plexus is
                    // unavailable.
                    Log.InfoFormat("Exception while trying to bring to front Pandora main window via Plexus Interop. Trying to use old method instead.", ex);
                    base.BringToFront();
                }

            });
        }
    }
}
