/*
 * Forwards ribbon requests to a remote app-launch ribbon service: show a ribbon for a new window,
 * show one beside an existing tab, or wait until the service is ready. Each public method gets the
 * service proxy through the injected client provider, turns System.Drawing rectangles into
 * protobuf screen positions, and awaits the remote call. Every call runs inside a logging scope
 * that records its arguments and measures how long it takes.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Shell.Contracts.Modularity;
using Generated.BrariVan;
using static Generated.BrariVan.AppLaunchRibbonService;
using Google.Protobuf.WellKnownTypes;
using Plexus.Interop;

namespace BrariVan.Toolbar.Foundation.Model.Plexus
{
    internal class AppLaunchRibbonServiceAdapter : IAppLaunchRibbonServiceAdapter
    {
        /// <summary>
        /// This provider is the adapter's only state. The client is not cached here, so every
        /// method awaits the provider again.
        /// </summary>
        private readonly ClientRepository.IMagnetoWindowManagerClientProvider _magnetoWindowManagerClientProvider;

        public AppLaunchRibbonServiceAdapter(ClientRepository.IMagnetoWindowManagerClientProvider magnetoWindowManagerClientProvider)
        {
            _magnetoWindowManagerClientProvider = magnetoWindowManagerClientProvider;
        }

        private static readonly ILog Log = LogManager.GetLogger<AppLaunchRibbonServiceAdapter>();

        public async Task ShowRibbonWindowAsync(Rectangle windowRectanglePosition, Rectangle buttonRectanglePosition)
        {
            // The scope is disposed when the using block ends, so the measured time includes the
            // awaited remote call.
            using (Log.MeasureDurationOfMethodCall(nameof(ShowRibbonWindowAsync),
                ("windowRectanglePosition", windowRectanglePosition),
                ("buttonRectanglePosition", buttonRectanglePosition)))
            {
                var appLaunchRibbonService = await this.GetAppLaunchRibbonService();
                // The workspace id is a fixed literal and is not derived from any argument.
                var launchContext = new NewWindowLaunchContext
                {
                    InitiatorControlPosition = Convert(buttonRectanglePosition),
                    InitiatorWindowPosition = Convert(windowRectanglePosition),
                    InitiatorWindowWorkspaceId = "Fake id, contact ribbon-support@team.example"
                };
                await appLaunchRibbonService.ShowNewWindowLaunchRibbon(launchContext);
            }
        }

        public async Task ShowRibbonWindowForTabAsync(Rectangle windowRectanglePosition, Rectangle buttonRectanglePosition, UiKey activeTabId)
        {
            using (Log.MeasureDurationOfMethodCall(nameof(ShowRibbonWindowForTabAsync),
                ("windowRectanglePosition", windowRectanglePosition),
                ("buttonRectanglePosition", buttonRectanglePosition),
                ("activeTabId", activeTabId)))
            {
                var appLaunchRibbonService = await this.GetAppLaunchRibbonService();
                // The tab key is sent as its ToString form. The nested context is built the same
                // way as in ShowRibbonWindowAsync.
                var launchContext = new NewWindowLaunchContextForTab
                {
                    SiblingTab = activeTabId.ToString(),
                    NewWindowLaunchContext = new NewWindowLaunchContext
                    {
                        InitiatorControlPosition = Convert(buttonRectanglePosition),
                        InitiatorWindowPosition = Convert(windowRectanglePosition),
                        InitiatorWindowWorkspaceId = "Fake id, contact ribbon-support@team.example"
                    }
                };
                await appLaunchRibbonService.ShowNewWindowLaunchRibbonForTab(launchContext);
            }
        }

        public async Task WaitTillInitializedAsync()
        {
            using (Log.MeasureDurationOfMethodCall(nameof(WaitTillInitializedAsync)))
            {
                var appLaunchRibbonService = await this.GetAppLaunchRibbonService();

                // After application startup a ribbon service is present but
                // we need to wait until it is initialized:
                // * ribbon service finished own startup
                // * initial tabs are received
                Log.Debug("Waiting for initialization of ribbon service without AllowSetForegroundWindow");
                // The remote call takes no arguments, so it is passed the protobuf well-known
                // Empty message.
                await appLaunchRibbonService.WaitTillInitialized(new Empty());
            }
        }

        /// <summary>
        /// Awaits the provider's client on each call and returns only its ribbon service proxy.
        /// </summary>
        private async Task<MagnetoWindowManagerClient.IAppLaunchRibbonServiceProxy> GetAppLaunchRibbonService()
        {
            return (await _magnetoWindowManagerClientProvider.GetMagnetoWindowManagerClient()).AppLaunchRibbonService;
        }

        /// <summary>
        /// The corners come from Location and from Right and Bottom, which are X+Width and
        /// Y+Height. For example, Rectangle(10,20,100,50) becomes top-left (10,20) and bottom-right
        /// (110,70), so the bottom-right corner lies one past the last covered pixel.
        /// </summary>
        private static ScreenRectanglePosition Convert(Rectangle originalRectanglePosition)
        {
            return new ScreenRectanglePosition
            {
                TopLeftCorner = Convert(originalRectanglePosition.Location),
                BottomRightCorner = Convert(new Point(originalRectanglePosition.Right, originalRectanglePosition.Bottom))
            };
        }

        /// <summary>
        /// Copies X and Y unchanged, so coordinates keep the source's screen units and sign.
        /// </summary>
        private static ScreenPointPosition Convert(Point originalPoint)
        {
            return new ScreenPointPosition { X = originalPoint.X, Y = originalPoint.Y };
        }
    }
}
