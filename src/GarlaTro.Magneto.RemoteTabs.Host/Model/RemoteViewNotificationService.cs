/*
 * WCF endpoint that receives click notifications from remote clients, logs each one and passes it
 * to the focus handler.
 */
using System.ServiceModel;
using Common.Logging;
using BrariVan.Common;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
    /// <summary>
    /// One shared instance handles calls concurrently and off any synchronization context, so
    /// OnClientClicked can run on several threads at once; the focus handler moves the work onto
    /// the UI task factory.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false, IncludeExceptionDetailInFaults = true)]
    internal class RemoteViewNotificationService : IRemoteViewNotificationService
    {
        private readonly IRemoteViewFocusHandler _focusHandler;
        private static readonly ILog Logger = LogManager.GetLogger<RemoteViewNotificationService>();

        public RemoteViewNotificationService(IRemoteViewFocusHandler focusHandler)
        {
            Guard.ArgumentIsNotNull(focusHandler, nameof(focusHandler));

            _focusHandler = focusHandler;
        }

        public void OnClientClicked(RemoteNativeWindowsMessage eventData)
        {
            Logger.InfoFormat("OnClientClicked {0}", eventData);
            _focusHandler.OnClicked(eventData);
        }
    }
}
