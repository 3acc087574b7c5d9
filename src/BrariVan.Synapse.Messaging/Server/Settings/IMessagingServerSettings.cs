/*
 * Groups server timing settings, each an integer in milliseconds: handshake, authentication,
 * default action and heartbeat.
 */
namespace BrariVan.Synapse.Messaging.Server.Settings
{
    public interface IMessagingServerSettings
    {
        int HandshakeTimeoutMs { get; }

        int AuthenticationTimeoutMs { get; }

        int DefaultActionTimeoutMs { get; }
        int HeartbeatIntervalMs { get; }
    }
}
