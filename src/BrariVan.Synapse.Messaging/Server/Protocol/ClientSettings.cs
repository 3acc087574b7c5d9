/*
 * Holds the serialization choice for one client and formats it for logs as "(Serialization -
 * ...)".
 */
using BrariVan.Synapse.Serialization;

namespace BrariVan.Synapse.Messaging.Server.Protocol
{
    internal class ClientSettings : IClientSettings
    {
        #region Constructors and Destructors

        public ClientSettings(SerializationInfo serializationInfo)
        {
            SerializationInfo = serializationInfo;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Set only by the constructor; the private setter keeps callers from changing it
        /// afterwards.
        /// </summary>
        public SerializationInfo SerializationInfo { get; private set; }

        #endregion

        #region Public Methods and Operators

        public override string ToString()
        {
            return string.Format("(Serialization - {0})", SerializationInfo);
        }

        #endregion
    }
}
