/*
 * Hooks Lite's shutdown. Initialize subscribes to ToolbarShuttingDown, and each time the event
 * fires the handler passes PrepareToShutdown to the registration callback the event supplies.
 * PrepareToShutdown starts two operations side by side, the Synapse prepare-to-shutdown message to
 * all subscribers and the mission control shutdown, and returns one task covering both.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Synapse.Client.Consume;

namespace BrariVan.Toolbar.Lite.Services
{
    /// <summary>
    /// When Lite shuts down, tells the Synapse subscribers to prepare for it and shuts mission
    /// control down. Lite ends on its own (no app left, parent gone), so no notice is shown.
    /// </summary>
    [ManualRegistration]
    internal sealed class LiteShutdownNotificationsService : IToolbarApplicationService
    {
        private static readonly ILog Log = LogManager.GetLogger<LiteShutdownNotificationsService>();
        private readonly IToolbarContext _toolbarContext;
        /// <summary>
        /// Invoked at shutdown rather than at construction, so the consumer is created only when
        /// the message is sent.
        /// </summary>
        private readonly Func<IPrepareToShutdownServiceConsumer> _shutdownActionInvocatorFactory;
        private readonly IMissionControlForToolbar _missionControlForToolbar;

        public LiteShutdownNotificationsService(IToolbarContext toolbarContext, Func<IPrepareToShutdownServiceConsumer> shutdownActionInvocatorFactory, IMissionControlForToolbar missionControlForToolbar)
        {
            _toolbarContext = toolbarContext;
            _shutdownActionInvocatorFactory = shutdownActionInvocatorFactory;
            _missionControlForToolbar = missionControlForToolbar;
        }

        public Task Initialize()
        {
            // The handler does not run the shutdown itself; it only passes PrepareToShutdown to
            // the callback it receives.
            _toolbarContext.ToolbarShuttingDown += registerAsyncOperation => registerAsyncOperation(PrepareToShutdown);
            return TaskHelper.CompletedTask;
        }

        private Task PrepareToShutdown()
        {
            // Both tasks are started before WhenAll combines them, and each goes through
            // LogAndIgnoreExceptions with its own message, so a failure is logged under its cause;
            // CancellationToken.None means nothing here cancels the send.
            return TaskHelper.WhenAll(
                TaskHelper.LogAndIgnoreExceptions(_shutdownActionInvocatorFactory().SendPrepareToShutdownToAllSubscribers(CancellationToken.None), Log, "Exception during prepare to shutdown over synapse"),
                TaskHelper.LogAndIgnoreExceptions(_missionControlForToolbar.Shutdown(), Log, "Exception during mission control shut down"));
        }
    }
}
