/*
 * Turns outgoing server models into envelope bytes by double dispatch. Convert calls Accept on the
 * model, which calls back the matching Visit overload. That overload builds a protocol DTO,
 * encodes it with the model id as request id, and stores the bytes in a field that Convert then
 * returns. Because the result passes through that shared field, Convert calls on one instance must
 * not overlap. Discovery and authentication requests have no outgoing form here and throw
 * ServerModelException.
 */
using System;
using System.Linq;
using BrariVan.Synapse.Messaging.ProtocolV1;
using BrariVan.Synapse.Messaging.Server.Model;
using BrariVan.Synapse.Messaging.Server.Model.Authentication;
using BrariVan.Synapse.Messaging.Server.Model.Discovery;
using BrariVan.Synapse.Messaging.Server.Model.Request;
using BrariVan.Synapse.Messaging.Server.Model.Request.PointToPoint;
using BrariVan.Synapse.Messaging.Server.Model.Request.Streaming;
using InstanceReference = BrariVan.Synapse.Model.References.ApplicationInstanceReference;
using IIInstanceReference = BrariVan.Synapse.Model.References.IApplicationInstanceReference;

namespace BrariVan.Synapse.Messaging.Server.Protocol.V1
{
    internal class ModelRequestConverter : IModelRequestConverter, IModelTransitVisitor
    {
        private readonly IMetadataModel _metadataModel;
        /// <summary>
        /// Written by the Visit that Accept dispatches to and read by Convert straight after Accept
        /// returns.
        /// </summary>
        private byte[] _data;

        public ModelRequestConverter(IMetadataModel metadataModel) { _metadataModel = metadataModel; }

        public byte[] Convert(ITransit model)
        {
            model.Accept( this );
            return _data;
        }

        #region Visits

        public void Visit(IActionInvocationRequest model)
        {
            var route = new RouteMessage {ActionReference = model.Action.ToDto(), Application = model.Target.ToDto()};
            var metadata = _metadataModel.Metadata;
            // The action definition is looked up by action reference and the target's application,
            // so that its input message reference can go into the DTO instead of one taken from
            // the request.
            var action = metadata.GetAction(model.Action, model.Target.Application);
            var inputMessage = action.InputMessage.ToDto();
            var dto = new ActionInvocationRequestMessage(route, inputMessage, model.InputMessageData, ConvertOriginatorInstance(model));
            _data = dto.Convert(model.Id);
        }

        /// <summary>
        /// Decides how the originator is described. A null originator stays null. An originator
        /// with no broker, or one whose broker id differs from the target's broker, is sent in
        /// full. Otherwise the broker is dropped: for example, originator on broker A and target on
        /// broker A, or target with no broker, gives only application and instance.
        /// </summary>
        private static ApplicationInstanceMessage ConvertOriginatorInstance(IActionInvocationRequest model)
        {
            if(model.Originator == null)
            {
                return null;
            }

            if(model.Originator.Broker == null ||
                model.Target.Broker != null && model.Originator.Broker.Id != model.Target.Broker.Id)
            {
                return model.Originator.ToDto();
            }

            // Rebuilding from only the application and instance leaves the broker out of the DTO.
            IIInstanceReference instanceReference = new InstanceReference(model.Originator.Application, model.Originator.Instance);
            return instanceReference.ToDto();
        }

        public void Visit(IActionInvocationResponse model)
        {
            var dto = new ActionInvocationResponseMessage(model.OutputMessage.ToDto(), model.MessageData);
            _data = dto.Convert(model.Id);
        }

        public void Visit(IDiscoveryResponse model)
        {
            // Each candidate is mapped field by field, and a missing broker becomes null. The
            // timeout is sent as whole milliseconds cast to int, so a TotalMilliseconds of 1500.9
            // becomes 1500.
            var candidates = model.Candidates.Select(candidate => new DiscoveryCandidateMessage(
                candidate.Broker == null ? null : candidate.Broker.ToDto(),
                candidate.MachineName,
                candidate.Application.ToDto(),
                candidate.Action.ToDto(),
                candidate.InputMessage.ToDto(),
                candidate.OutputMessage.ToDto(),
                candidate.IsStream,
                (int)candidate.ActionTimeout.TotalMilliseconds,
                candidate.Instances));
            var dto = new DiscoveryResponseMessage(candidates);
            _data = dto.Convert(model.Id);
        }

        public void Visit(IStreamingRequest model)
        {
            // Unlike action invocation, the input message reference comes straight from the
            // request rather than from metadata. The originator is sent in full with its broker.
            var dto = new StreamingRequestMessage(
                new RouteMessage {ActionReference = model.Action.ToDto(), Application = model.Target.ToDto()}, 
                model.InputMessage.ToDto(),
                model.InputMessageData,
                model.Originator == null ? null : model.Originator.ToDto());
            _data = dto.Convert(model.Id);
        }

        public void Visit(IStreamingDisposeRequest model)
        {
            // The streaming control messages built here and below carry no fields of their own, so
            // the envelope's message type and the request id are all the receiver gets.
            var dto = new StreamingDisposeMessage();
            _data = dto.Convert(model.Id);
        }

        public void Visit(IStreamingDataProcessedResponse model)
        {
            var dto = new StreamingDataProcessedMessage();
            _data = dto.Convert(model.Id);
        }

        public void Visit(IStreamingReadyResponse model)
        {
            var dto = new StreamingSubscriptionReadyMessage();
            _data = dto.Convert(model.Id);
        }

        public void Visit(IStreamingSubscriptionResponse model)
        {
            var dto = new StreamingSubscriptionMessage();
            _data = dto.Convert(model.Id);
        }

        public void Visit(IStreamingCompleteResponse model)
        {
            var dto = new StreamingCompleteMessage();
            _data = dto.Convert(model.Id);
        }

        public void Visit(IStreamingDataResponse model)
        {
            var dto = new StreamingDataMessage(model.OutputMessage.ToDto(), model.OutputMessageData);
            _data = dto.Convert(model.Id);
        }

        public void Visit(IFaultMessage model)
        {
            var dto = model.ToDto();
            _data = dto.Convert(model.Id);
        }

        /// <summary>
        /// These request kinds have no conversion in this direction; each of these four overloads
        /// throws through NotSupported.
        /// </summary>
        public void Visit(IDiscoverByActionRequest request)
        {
            NotSupported(request);
        }

        public void Visit(IDiscoverByApplicationRequest request)
        {
            NotSupported(request);
        }

        public void Visit(IDiscoverByParametersRequest request)
        {
            NotSupported(request);
        }

        public void Visit(IAuthenticationRequest request)
        {
            NotSupported(request);
        }

        private void NotSupported(IModel model)
        {
            // The message names both the converter type and the concrete model type that was
            // refused.
            throw new Exception.ServerModelException($"{GetType()} does not support model {model.GetType()}");
        }
        

        #endregion
    }
}
