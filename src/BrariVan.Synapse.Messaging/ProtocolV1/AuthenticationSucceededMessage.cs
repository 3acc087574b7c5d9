/*
 * Signals successful authentication without carrying any fields, so receiving it, identified by
 * its MessageType tag, is the whole message. With no Equals override, two instances compare by
 * reference and are never equal unless they are the same object.
 */
using System.Diagnostics.CodeAnalysis;
using DB.ProtoBuf;
using BrariVan.Synapse.Messaging.Server.Protocol.V1;

namespace BrariVan.Synapse.Messaging.ProtocolV1
{
    [ExcludeFromCodeCoverage]
    [global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name=@"AuthenticationSucceededMessage")]
    internal class AuthenticationSucceededMessage : IExtensible, global::BrariVan.Synapse.Messaging.Server.Protocol.V1.IProtocolMessage
    {
        public AuthenticationSucceededMessage()
        {
        }

        public PayloadMessageType MessageType
        {
            get { return PayloadMessageType.AuthenticationSucceededMessageType; }
        }
        
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    
}
