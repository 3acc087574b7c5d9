/*
 * Extension methods that translate between the ProtocolV1 wire messages and the server's model
 * interfaces in both directions, and are used by the main processor's per-type decoders. Each
 * ToModel that takes a Guid stamps the model with the request id taken from the envelope instead
 * of reading an id from the payload. Nested references are converted through the same helpers, for
 * example application instance to application and broker. Optional parts such as the originator,
 * the broker or the output message are converted only when they are present.
 */
using System;
using BrariVan.Synapse.Messaging.ProtocolV1;
using BrariVan.Synapse.Messaging.Server.Model.Discovery;
using BrariVan.Synapse.Messaging.Server.Model.Request;
using BrariVan.Synapse.Messaging.Server.Model.Request.PointToPoint;
using BrariVan.Synapse.Messaging.Server.Model.Request.Streaming;
using BrariVan.Synapse.Model.References;
using DB.ProtoBuf.Common;
using Guid = System.Guid;

namespace BrariVan.Synapse.Messaging.Server.Protocol.V1
{
    /// <summary>
    /// Most reference conversions delegate to Convert overloads from the imported namespaces; the
    /// methods written out here handle enums, optional fields and id stamping.
    /// </summary>
    internal static class MessageConverter
    {
        public static IActionReference ToModel(this ActionReferenceMessage dto)
        {
            return dto.Convert();
        }

        public static IMessageReference ToModel(this MessageReferenceMessage dto)
        {
            return dto.Convert();
        }

        public static ActionReferenceMessage ToDto(this IActionReference actionReference)
        {
            return actionReference.Convert();
        }

        public static MessageReferenceMessage ToDto(this IMessageReference messageReference)
        {
            return messageReference.Convert();
        }

        public static IApplicationReference ToModel(this ApplicationReferenceMessage applicationReferenceMessage)
        {
            return applicationReferenceMessage.Convert();
        }

        /// <summary>
        /// Maps each wire discovery location to the model value of the same name.
        /// </summary>
        public static Model.Discovery.DiscoveryLocation ToModel(this ProtocolV1.DiscoveryLocation location)
        {
            switch (location)
            {
                case ProtocolV1.DiscoveryLocation.None:
                    return Model.Discovery.DiscoveryLocation.None;
                case ProtocolV1.DiscoveryLocation.Local:
                    return Model.Discovery.DiscoveryLocation.Local;
                case ProtocolV1.DiscoveryLocation.Remote:
                    return Model.Discovery.DiscoveryLocation.Remote;
                case ProtocolV1.DiscoveryLocation.All:
                    return Model.Discovery.DiscoveryLocation.All;
                default:
                    // Any wire value outside the four handled names throws instead of falling back
                    // to a default.
                    throw new ArgumentOutOfRangeException("location");
            }
        }

        public static ApplicationReferenceMessage ToDto(this IApplicationReference applicationReference)
        {
            return applicationReference.Convert();
        }

        /// <summary>
        /// The broker id is converted to the wire id form, and the machine name is copied as it is.
        /// </summary>
        public static ProtocolV1.BrokerReference ToDto(this IBrokerReference brokerReference)
        {
            return new ProtocolV1.BrokerReference
                   {
                       Id = brokerReference.Id.Convert(),
                       MachineName = brokerReference.MachineName
                   };
        }

        public static ApplicationInstanceMessage ToDto(this IApplicationInstanceReference applicationInstanceReference)
        {
            // A missing broker stays null on the wire, while the application reference and the
            // instance are always converted and passed on.
            var broker = applicationInstanceReference.Broker == null ? null : applicationInstanceReference.Broker.ToDto();
            return
                new ApplicationInstanceMessage(applicationInstanceReference.Application.ToDto(), applicationInstanceReference.Instance, broker);
        }

        public static IApplicationInstanceReference ToModel(this ApplicationInstanceMessage applicationInstanceMessage)
        {
            // Same optional-broker rule on the inbound side: a message with no broker produces a
            // reference whose broker is null.
            var broker = applicationInstanceMessage.Broker != null ? applicationInstanceMessage.Broker.ToModel() : null;
            return new ApplicationInstanceReference(applicationInstanceMessage.ApplicationReference.ToModel(),
                                                    applicationInstanceMessage.ApplicationInstance, broker);
        }

        public static IBrokerReference ToModel(this ProtocolV1.BrokerReference reference)
        {
            return new Synapse.Model.References.BrokerReference(reference.Id.Convert(),
                                                                   reference.MachineName);
        }

        /// <summary>
        /// Builds the invocation from the route's application instance and action, the input
        /// message reference and the raw input data, all stamped with the envelope's id.
        /// </summary>
        public static IActionInvocationRequest ToModel(this ActionInvocationRequestMessage dto, Guid id)
        {
            var appInstanceRef = dto.Route.Application.ToModel();
            var actionRef = dto.Route.ActionReference.ToModel();
            var inputMsgRef = dto.InputMessageReference.ToModel();
            var inputMsg = dto.InputMessageData;

            IActionInvocationRequest request = new ActionInvocationRequest(id, appInstanceRef, actionRef, inputMsgRef, inputMsg);
            // The originator is optional; when it is present, the request is replaced by the copy
            // that carries it, which is why the variable is reassigned.
            if (dto.Originator != null)
            {
                request = request.CopyWithUpdatedOriginator(dto.Originator.ToModel());
            }
            return request;
        }

        /// <summary>
        /// Only the output message reference is converted; the output data bytes are passed through
        /// unchanged.
        /// </summary>
        public static IActionInvocationResponse ToModel(this ActionInvocationResponseMessage dto, Guid id)
        {
            var outputMsgRef = dto.OutputMessageReference.ToModel();

            return new ActionInvocationResponse(id, outputMsgRef, dto.OutputMessageData);
        }

        /// <summary>
        /// Mirrors the action invocation mapping for streaming requests, including the optional
        /// originator.
        /// </summary>
        public static IStreamingRequest ToModel(this StreamingRequestMessage dto, Guid id)
        {
            IStreamingRequest request = new StreamingRequest(id,
                                                              dto.Route.Application.ToModel(),
                                                              dto.Route.ActionReference.ToModel(),
                                                              dto.InputMessageReference.ToModel(),
                                                              dto.InputMessageData);
            if (dto.Originator != null)
            {
                request = request.CopyWithUpdatedOriginator(dto.Originator.ToModel());
            }
            return request;
        }

        /// <summary>
        /// Carries the output message reference and the raw data for one streamed item.
        /// </summary>
        public static IStreamingDataResponse ToModel(this StreamingDataMessage dto, Guid id)
        {
            var outputMsgRef = dto.OutputMessageReference.ToModel();

            return new StreamingDataResponse(id, outputMsgRef, dto.OutputMessageData);
        }

        /// <summary>
        /// The dispose, processed, ready, complete and subscription mappings ignore the message
        /// content and build the model from the request id alone.
        /// </summary>
        public static IStreamingDisposeRequest ToModel(this StreamingDisposeMessage dto, Guid id)
        {
            return new StreamingDisposeRequest(id);
        }

        public static IStreamingDataProcessedResponse ToModel(this StreamingDataProcessedMessage dto, Guid id)
        {
            return new StreamingDataProcessedResponse(id);
        }

        public static IStreamingReadyResponse ToModel(this StreamingSubscriptionReadyMessage dto, Guid id)
        {
            return new StreamingReadyResponse(id);
        }

        public static IStreamingCompleteResponse ToModel(this StreamingCompleteMessage dto, Guid id)
        {
            return new StreamingCompleteResponse(id);
        }

        public static IStreamingSubscriptionResponse ToModel(this StreamingSubscriptionMessage dto, Guid id)
        {
            return new StreamingSubscriptionResponse(id);
        }

        /// <summary>
        /// Combines the converted application reference with the mapped discovery location, which
        /// throws for unknown location values.
        /// </summary>
        public static IDiscoverByApplicationRequest ToModel(this DiscoverByApplicationRequestMessage dto, Guid id)
        {
            return new DiscoverByApplicationRequest(id, dto.Application.ToModel(), dto.Location.ToModel());
        }

        public static IDiscoverByActionRequest ToModel(this DiscoverByActionRequestMessage dto, Guid id)
        {
            return new DiscoverByActionRequest(id, dto.Action.ToModel(), dto.Location.ToModel());
        }

        /// <summary>
        /// The output message is optional, so the code picks the constructor overload that matches;
        /// for example, a query that gives only an input message uses the three-argument form.
        /// </summary>
        public static IDiscoverByParametersRequest ToModel(this DiscoverByParametersRequestMessage dto, Guid id)
        {
            return dto.OutputMessage != null
                       ? new DiscoverByParametersRequest(id, dto.InputMessage.ToModel(), dto.OutputMessage.ToModel(), dto.Location.ToModel())
                       : new DiscoverByParametersRequest(id, dto.InputMessage.ToModel(), dto.Location.ToModel());
        }

        /// <summary>
        /// Converts a model fault to its wire form, copying the reason and stack trace and mapping
        /// the fault type.
        /// </summary>
        public static ProtocolV1.FaultMessage ToDto(this IFaultMessage model)
        {
            return new ProtocolV1.FaultMessage(model.Reason, model.StackTrace, model.Type.ToDto());
        }

        /// <summary>
        /// All four model fault types have a wire equivalent with the same name.
        /// </summary>
        public static ProtocolV1.FaultType ToDto(this BrariVan.Synapse.Messaging.Server.Model.Request.FaultType model)
        {
            switch (model)
            {
                case BrariVan.Synapse.Messaging.Server.Model.Request.FaultType.InternalError:
                    return ProtocolV1.FaultType.InternalError;
                case BrariVan.Synapse.Messaging.Server.Model.Request.FaultType.RequestTargetUnavailable:
                    return ProtocolV1.FaultType.RequestTargetUnavailable;
                case BrariVan.Synapse.Messaging.Server.Model.Request.FaultType.TargetDisconnected:
                    return ProtocolV1.FaultType.TargetDisconnected;
                case BrariVan.Synapse.Messaging.Server.Model.Request.FaultType.TargetTimeout:
                    return ProtocolV1.FaultType.TargetTimeout;
                default:
                    // A model fault type outside the four handled names throws while the fault is
                    // being encoded.
                    throw new ArgumentOutOfRangeException("model");
            }
        }

        /// <summary>
        /// The wire fault's reason and stack trace are copied into the model, and the fault type
        /// goes through the narrower inbound mapping below.
        /// </summary>
        public static IFaultMessage ToModel(this ProtocolV1.FaultMessage dto, Guid id)
        {
            return new Messaging.Server.Model.Request.FaultMessage(id, dto.Reason, dto.StackTrace, dto.Type.ToModel());
        }

        /// <summary>
        /// Only RequestTargetUnavailable is kept on the way in; every other wire value becomes
        /// InternalError. For example, a wire TargetTimeout arrives as InternalError, so encoding a
        /// fault and decoding it again can change its type.
        /// </summary>
        public static BrariVan.Synapse.Messaging.Server.Model.Request.FaultType ToModel(this ProtocolV1.FaultType dto)
        {
            return dto == ProtocolV1.FaultType.RequestTargetUnavailable
                       ? BrariVan.Synapse.Messaging.Server.Model.Request.FaultType.RequestTargetUnavailable
                       : BrariVan.Synapse.Messaging.Server.Model.Request.FaultType.InternalError;
        }
    }
}
