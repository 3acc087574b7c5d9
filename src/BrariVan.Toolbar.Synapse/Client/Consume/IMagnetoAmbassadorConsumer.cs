using System.Threading.Tasks;

using BrariVan.Toolbar.Synapse.Client.Provide;

namespace BrariVan.Toolbar.Synapse.Client.Consume
{
    /// <summary>
    /// Receives the notifications and requests sent by a remote Magneto ambassador.
    /// </summary>
    public interface IMagnetoAmbassadorConsumer
    {
        /// <summary>
        /// Called when a component was closed.
        /// </summary>
        /// <param name="componentViewKey">The component view key.</param>
        void OnCloseComponent(string componentViewKey);

        /// <summary>
        /// Called when a component was opened.
        /// </summary>
        /// <param name="componentViewKey">The component view key.</param>
        /// <param name="correlationId">The correlation identifier.</param>
        void OnOpenComponent(string componentViewKey, string correlationId);

        /// <summary>
        /// Called when a window component was opened.
        /// </summary>
        /// <param name="componentViewKey">The component view key.</param>
        /// <param name="correlationId">The correlation identifier.</param>
        /// <param name="messageWindowHandle">The handle of the message window.</param>
        /// <param name="isRestoredFromLayout">Whether the component was restored from a layout.</param>
        Task OnOpenWindowComponent(string componentViewKey, string correlationId, nint messageWindowHandle, bool isRestoredFromLayout);

        /// <summary>
        /// Gets the applications related to the specified correlation identifier.
        /// </summary>
        /// <param name="correlationId">The correlation identifier.</param>
        /// <returns>The descriptions of the related applications.</returns>
        RelatedAppDescription[] GetRelatedApps(string correlationId);

        /// <summary>
        /// Launches a related application.
        /// </summary>
        /// <param name="appKey">The application key.</param>
        Task LaunchRelatedApp(string appKey);
    }
}
