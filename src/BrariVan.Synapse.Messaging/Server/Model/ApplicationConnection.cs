/*
 * Holds one authenticated client link: the messaging connection, the application instance it
 * belongs to, its instance id and its client settings. Equality and hashing rest only on the
 * connection. Two wrappers around the same messaging connection therefore count as the same
 * application connection, whatever their other values.
 */
using BrariVan.Synapse.Messaging.Server.Connection;
using BrariVan.Synapse.Messaging.Server.Protocol;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Messaging.Server.Model
{
    internal sealed class ApplicationConnection : IApplicationConnection
    {
        public ApplicationConnection(
            IMessagingConnection connection,
            IApplicationInstanceReference applicationInstance,
            string applicationInstanceId,
            IClientSettings clientSettings)
        {
            Connection = connection;
            ApplicationInstance = applicationInstance;
            Settings = clientSettings;
            ApplicationInstanceId = applicationInstanceId;
        }

        public IMessagingConnection Connection { get; }
        public IApplicationInstanceReference ApplicationInstance { get; }
        public string ApplicationInstanceId { get; }
        public IClientSettings Settings { get; }

        public override bool Equals(object obj)
        {
            return Equals(obj as IApplicationConnection);
        }

        public override int GetHashCode()
        {
            return Connection.GetHashCode();
        }

        /// <summary>
        /// Returns false for null and for any implementation of a different runtime type, even one
        /// with an equal connection. Otherwise it compares connections, which matches GetHashCode.
        /// </summary>
        public bool Equals(IApplicationConnection other)
        {
            if (other == null || other.GetType() != GetType())
            {
                return false;
            }

            return other.Connection.Equals(Connection);
        }

        public override string ToString()
        {
            return $"{nameof(Connection)}: {Connection}, {nameof(ApplicationInstance)}: {ApplicationInstance}, {nameof(ApplicationInstanceId)}: {ApplicationInstanceId}, {nameof(Settings)}: {Settings}";
        }
    }
}
