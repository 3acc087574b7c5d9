/*
 * Converts between the client's reference types and their protocol message counterparts.
 * Application, message and action references each have a ToDto and FromDto pair that copy
 * namespace, name and version field by field, followed by mappings for brokers, application
 * instances, fault types and discovery locations. Inside the namespace, types imported by the
 * nested using directive are found before those of the enclosing Client namespace, so where both
 * sides share a type name the client type is written as Client.X and the bare name means the
 * protocol one.
 */
using DB.ProtoBuf.Common;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
    using BrariVan.Synapse.Messaging.ProtocolV1;

    internal static class ProtocolDtoMapper
    {
        /*
         *  BaseStrongReference
         */

        public static ApplicationReferenceMessage ToDto(this ApplicationReference applicationReference)
        {
            // Fields are copied as they are with no checks, so a null namespace, name or version
            // passes straight through; the message and action reference pairs below work the same
            // way.
            return new ApplicationReferenceMessage
            {
                Namespace = applicationReference.Namespace,
                Name = applicationReference.Name,
                Version = applicationReference.Version
            };
        }

        public static ApplicationReference FromDto(this ApplicationReferenceMessage applicationReferenceMessage)
        {
            return new ApplicationReference(
                applicationReferenceMessage.Namespace,
                applicationReferenceMessage.Name,
                applicationReferenceMessage.Version);
        }

        public static MessageReferenceMessage ToDto(this MessageReference messageReference)
        {
            return new MessageReferenceMessage
            {
                Namespace = messageReference.Namespace,
                Name = messageReference.Name,
                Version = messageReference.Version
            };
        }

        public static MessageReference FromDto(this MessageReferenceMessage messageReferenceMessage)
        {
            return new MessageReference(
                messageReferenceMessage.Namespace,
                messageReferenceMessage.Name,
                messageReferenceMessage.Version);
        }

        public static ActionReferenceMessage ToDto(this ActionReference actionReference)
        {
            return new ActionReferenceMessage
            {
                Namespace = actionReference.Namespace,
                Name = actionReference.Name,
                Version = actionReference.Version
            };
        }

        public static ActionReference FromDto(this ActionReferenceMessage actionReferenceMessage)
        {
            return new ActionReference(
                actionReferenceMessage.Namespace,
                actionReferenceMessage.Name,
                actionReferenceMessage.Version);
        }

        /// <summary>
        /// Only this direction has its own method; the reverse is built inline in the application
        /// instance FromDto, and in both directions the id goes through Convert rather than being
        /// copied.
        /// </summary>
        public static BrokerReference ToDto(this Client.BrokerReference brokerReference)
        {
            return new BrokerReference
            {
                Id = brokerReference.Id.Convert(),
                MachineName = brokerReference.MachineName
            };
        }

        public static ApplicationInstanceMessage ToDto(this ApplicationInstanceReference applicationInstanceReference)
        {
            var message = new ApplicationInstanceMessage
            {
                ApplicationReference = applicationInstanceReference.Application.ToDto(),
                ApplicationInstance = applicationInstanceReference.Instance
            };

            // Broker is optional: when the client reference has none, the message's Broker is left
            // unset instead of being given an empty value.
            if (applicationInstanceReference.Broker != null)
            {
                message.Broker = applicationInstanceReference.Broker.ToDto();
            }

            return message;
        }

        public static ApplicationInstanceReference FromDto(this ApplicationInstanceMessage applicationInstanceMessage)
        {
            // Mirrors ToDto: a message without a Broker gives a null broker, and otherwise one is
            // rebuilt from its converted id and its machine name.
            Client.BrokerReference broker = null;
            if (applicationInstanceMessage.Broker != null)
            {
                broker = new Client.BrokerReference(applicationInstanceMessage.Broker.Id.Convert(), applicationInstanceMessage.Broker.MachineName);
            }

            return new ApplicationInstanceReference(applicationInstanceMessage.ApplicationReference.FromDto(), applicationInstanceMessage.ApplicationInstance, broker);
        }
        
        public static RemoteFaultType FromDto(this FaultType faultType)
        {
            // The four fault types map one to one by name; any other value, such as one cast from
            // an unlisted number, throws NotSupportedException naming that value.
            switch (faultType)
            {
                case FaultType.InternalError: return RemoteFaultType.InternalError;
                case FaultType.RequestTargetUnavailable: return RemoteFaultType.RequestTargetUnavailable;
                case FaultType.TargetDisconnected: return RemoteFaultType.TargetDisconnected;
                case FaultType.TargetTimeout: return RemoteFaultType.TargetTimeout;
                default:
                    throw new System.NotSupportedException($"{faultType} not supported");
            }
        }
        
        public static DiscoveryLocation ToDto(this Client.DiscoveryLocation location)
        {
            // None, Local, Remote and All map to protocol values of the same name; any undeclared
            // value cast from a number throws ArgumentOutOfRangeException for location.
            switch (location)
            {
                case Client.DiscoveryLocation.None:
                    return DiscoveryLocation.None;

                case Client.DiscoveryLocation.Local:
                    return DiscoveryLocation.Local;

                case Client.DiscoveryLocation.Remote:
                    return DiscoveryLocation.Remote;

                case Client.DiscoveryLocation.All:
                    return DiscoveryLocation.All;

                default:
                    throw new System.ArgumentOutOfRangeException("location");
            }
        }
    }
}
