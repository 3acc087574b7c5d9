/*
 * Describes a disposable server-side connection with a numeric id and equality comparison. It
 * sends raw byte messages and passes incoming data to a handler that can be swapped at run time.
 */
using System;

namespace BrariVan.Synapse.Messaging.Server.Connection
{
    /// <summary>
    /// Defines the contract for Messaging Server Connections.
    /// </summary>
    public interface IMessagingConnection : IEquatable<IMessagingConnection>, IDisposable
    {
        long Id { get; }
        bool IsConnected { get; }
        bool HeartbeatRequired { get; }
        int QueuedMessagesCount { get; }
        DateTimeOffset LastMessageSentTime { get; }

        void Connect();
        void StartMessageProcessing();

        void SwitchDataHandler(IMessageHandler handler);
        void SendMessage(byte[] message);
    }
}
