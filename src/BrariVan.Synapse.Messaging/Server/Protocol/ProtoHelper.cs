/*
 * Converts between protobuf wire messages and the server's model types for multi-machine discovery
 * and invocation. Serialize and Deserialize turn messages into byte arrays and back, and log any
 * failure before rethrowing it. The ToDto/ToModel pairs map references, broker discovery
 * announcements and discovery message types in each direction. On the DTO side an
 * IIdentityProvider is passed in, so anything lacking broker details is stamped with the local
 * broker's id and machine name. ConvertToInvocationMessage applies the reference mapping to a
 * message header's source and target.
 */
using System;
using System.IO;
using System.Linq;
using BrariVan.Synapse.Messaging.MultiMachine;
using BrariVan.Synapse.Messaging.Server.RemoteDiscovery;
using BrariVan.Synapse.Messaging.Server.MultiMachine;
using BrariVan.Synapse.Model.References;
using BrariVan.Synapse.Environment.Environment;
using DB.ProtoBuf;
using DB.ProtoBuf.Common;

using Common.Logging;

using Reference = BrariVan.Synapse.Messaging.MultiMachine.Reference;
using RemoteBrokerInfo = BrariVan.Synapse.Messaging.Server.RemoteDiscovery.RemoteBrokerInfo;
using DiscoveryMessageType = BrariVan.Synapse.Messaging.MultiMachine.DiscoveryMessageType;

namespace BrariVan.Synapse.Messaging.Server.Protocol
{
    internal static class ProtoHelper
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(ProtoHelper));

        /// <summary>
        /// Serializes the specified ProtoBuf message to the buffer.
        /// </summary>
        /// <typeparam name="TProto">The type of the proto.</typeparam>
        /// <param name="instance">The instance.</param>
        public static byte[] Serialize<TProto>(this TProto instance)
            where TProto : class, IExtensible
        {
            try
            {
                // The message is encoded into an in-memory stream and copied out with ToArray, so
                // the caller gets an array sized exactly to the encoded bytes.
                using (var stream = new MemoryStream())
                {
                    Serializer.Serialize<TProto>(stream, instance);
                    return stream.ToArray();
                }
            }
            catch (System.Exception ex)
            {
                Logger.Error("ProtoBuf serialization failed", ex);
                // A bare throw rethrows the original exception with its stack trace after logging,
                // so callers still see the serializer's own error.
                throw;
            }
        }

        /// <summary>
        /// Deserializes the specified buffer to the ProtoBuf message.
        /// </summary>
        /// <typeparam name="TProto">The type of the proto.</typeparam>
        /// <param name="buffer">The buffer.</param>
        public static TProto Deserialize<TProto>(this byte[] buffer)
            where TProto : class, IExtensible
        {
            try
            {
                // The stream wraps the given array; a null buffer makes the MemoryStream
                // constructor throw ArgumentNullException, which is logged and rethrown like a
                // parse failure.
                using (var stream = new MemoryStream(buffer))
                {
                    return Serializer.Deserialize<TProto>(stream);
                }
            }
            catch (System.Exception ex)
            {
                Logger.Error("ProtoBuf deserialization failed", ex);
                throw;
            }
        }

        internal static IApplicationInstanceReference ToModel(this Reference reference)
        {
            // The wire Reference is flat; here it is split into the application part (namespace,
            // name, version) and the broker part (id, machine name), with the instance kept
            // alongside.
            var appRef = new ApplicationReference(reference.Namespace, new NameReference(reference.Name, reference.Version));
            var brokerRef = new BrokerReference(reference.BrokerId.Convert(), reference.MachineName);
            return new ApplicationInstanceReference(appRef, reference.Instance, brokerRef);
        }

        internal static Reference ToDto(this IApplicationInstanceReference reference, IIdentityProvider identityProvider)
        {
            // A reference with no Broker is treated as belonging to this broker: both id and
            // machine name then come from the identity provider, so the DTO always carries broker
            // details.
            var brokerId = reference.Broker != null ? reference.Broker.Id : identityProvider.Id;
            var machineName = reference.Broker != null ? reference.Broker.MachineName : identityProvider.MachineName;
            return new Reference
            {
                BrokerId = brokerId.Convert(),
                MachineName = machineName,
                Namespace = reference.Application.Namespace,
                Name = reference.Application.Name.Name,
                Version = reference.Application.Name.Version,
                Instance = reference.Instance
            };
        }

        internal static BrokerInfo ToDto(this IDiscoveryMessage discoveryMessage, IIdentityProvider identityProvider)
        {
            // The sender id always comes from the local identity, not from discoveryMessage.Data,
            // while machine name and version are taken from the data.
            var info = new BrokerInfo
            {
                BrokerId = identityProvider.Id.Convert(),
                MessageType = discoveryMessage.MessageType.ToDto(),
                MachineName = discoveryMessage.Data.MachineName,
                Version = discoveryMessage.Data.Version
            };
            // Each connected app goes through the reference ToDto with the same provider, so apps
            // without a broker are announced as local ones.
            info.ConnectedApps.AddRange(discoveryMessage.Data.ConnectedApps.Select(x => x.ToDto(identityProvider)));
            return info;
        }

        internal static IDiscoveryMessage ToModel(this BrokerInfo info)
        {
            return new DiscoveryMessage(info.MessageType.ToModel(), ConvertToRemoteBrokerInfo(info));
        }

        private static IRemoteBrokerInfo ConvertToRemoteBrokerInfo(BrokerInfo info)
        {
            // Connected apps are materialised into an array, so the model holds finished
            // references rather than a lazy query over the protobuf list.
            var remote = new Server.RemoteDiscovery.RemoteBrokerInfo(
                info.BrokerId.Convert(),
                info.MachineName,
                info.ConnectedApps.Select(x => x.ToModel()).ToArray(),
                info.Version);

            return remote;
        }

        internal static RemoteDiscovery.DiscoveryMessageType ToModel(this DiscoveryMessageType messageType)
        {
            // The wire and model enums are mapped case by case, so their numeric values need not
            // line up; any value outside the four known kinds throws ArgumentOutOfRangeException
            // instead of passing through.
            switch (messageType)
            {
                case DiscoveryMessageType.Connected:
                    return RemoteDiscovery.DiscoveryMessageType.Connected;
                case DiscoveryMessageType.Ping:
                    return RemoteDiscovery.DiscoveryMessageType.Ping;
                case DiscoveryMessageType.Update:
                    return RemoteDiscovery.DiscoveryMessageType.Update;
                case DiscoveryMessageType.Disconnected:
                    return RemoteDiscovery.DiscoveryMessageType.Disconnected;
                default:
                    throw new ArgumentOutOfRangeException("messageType");
            }
        }

        internal static DiscoveryMessageType ToDto(this RemoteDiscovery.DiscoveryMessageType messageType)
        {
            // Mirror of the mapping above; adding a message kind needs a case in both switches.
            switch (messageType)
            {
                case RemoteDiscovery.DiscoveryMessageType.Connected:
                    return DiscoveryMessageType.Connected;
                case RemoteDiscovery.DiscoveryMessageType.Ping:
                    return DiscoveryMessageType.Ping;
                case RemoteDiscovery.DiscoveryMessageType.Update:
                    return DiscoveryMessageType.Update;
                case RemoteDiscovery.DiscoveryMessageType.Disconnected:
                    return DiscoveryMessageType.Disconnected;
                default:
                    throw new ArgumentOutOfRangeException("messageType");
            }
        }

        internal static MultiMachineInvocationMessage ConvertToInvocationMessage(this MultiMachineMessage message)
        {
            // Only the header references are converted; the payload in message.Message is passed
            // on as it stands.
            return new MultiMachineInvocationMessage(message.Header.Source.ToModel(), message.Header.Target.ToModel(), message.Message);
        }
    }
}
