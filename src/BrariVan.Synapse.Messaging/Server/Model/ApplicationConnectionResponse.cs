/*
 * Result of resolving a connection: the application connection and whether a launch started a new
 * instance for it. ApplicationControlModel sets the flag to false when it reuses an online client
 * or a remote connection.
 */
namespace BrariVan.Synapse.Messaging.Server.Model
{
    internal sealed class ApplicationConnectionResponse
    {
        public ApplicationConnectionResponse(IApplicationConnection connection, bool isNewInstance)
        {
            Connection = connection;
            IsNewInstance = isNewInstance;
        }

        public IApplicationConnection Connection { get; }
        public bool IsNewInstance { get; }

        public override string ToString()
        {
            return $"{nameof(Connection)}: {Connection}, {nameof(IsNewInstance)}: {IsNewInstance}";
        }
    }
}
