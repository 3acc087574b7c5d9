namespace BrariVan.Synapse.Messaging.Server.Settings
{
    /// <summary>
    /// Represents the settings of the messaging server
    /// </summary>
    public sealed class MessagingServerSettings : IMessagingServerSettings
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MessagingServerSettings"/> class.
        /// </summary>
        /// <param name="handshakeTimeout"> The handshake timeout. </param>
        /// <param name="authenticationTimeout"> The authentication timeout. </param>
        /// <param name="actionTimeout"> The action timeout. </param>
        /// <param name="heartbeatInterval"> The heartbeat time interval, ms. </param>
        public MessagingServerSettings(int handshakeTimeout, int authenticationTimeout, int actionTimeout, int heartbeatInterval)
        {
            HandshakeTimeoutMs = handshakeTimeout;
            AuthenticationTimeoutMs = authenticationTimeout;
            DefaultActionTimeoutMs = actionTimeout;
            HeartbeatIntervalMs = heartbeatInterval;
        }

        /// <inheritdoc />
        public int HandshakeTimeoutMs { get; private set; }

        /// <inheritdoc />
        public int AuthenticationTimeoutMs { get; private set; }

        /// <inheritdoc />
        public int DefaultActionTimeoutMs { get; private set; }

        /// <inheritdoc />
        public int HeartbeatIntervalMs { get; private set; }
    }
}
