/*
 * Validates traffic against the current metadata taken from IMetadataModel. It checks that a
 * message body deserializes for its application, that an action is both imported by the caller
 * from the target and exported by the target, that an application has a service at all, and that
 * an action carries the streaming attribute. Each check that fails throws ServerModelException.
 * Every check reads _metadataModel.Metadata at the time it runs.
 */
using System.IO;
using System.Linq;
using Common.Logging;
using BrariVan.Synapse.Model.Aggregation;
using BrariVan.Synapse.Model.Attributes;
using BrariVan.Synapse.Model.Entities;
using BrariVan.Synapse.Model.References;
using BrariVan.Synapse.Serialization;
using BrariVan.Synapse.Serialization.Container;

namespace BrariVan.Synapse.Messaging.Server.Model
{
    internal class ConsistencyModel : IConsistencyModel
    {
        private readonly IMetadataModel _metadataModel;
        private static readonly ILog Logger = LogManager.GetLogger<ConsistencyModel>();

        public ConsistencyModel(IMetadataModel metadataModel)
        {
            _metadataModel = metadataModel;
        }

        /// <summary>
        /// Validation only: the payload is deserialized against the message metadata and the result
        /// is discarded.
        /// </summary>
        public void CheckMessage(IApplicationReference reference, IMessageReference messageReference,
            SerializationInfo serializationInfo, byte[] data)
        {
            // The dictionary is read once, so the message lookup and the reader use the same
            // metadata.
            var metadataDictionary = _metadataModel.Metadata;
            IMessage messageMetadata = metadataDictionary.GetMessage(messageReference, reference);

            IMessageReader messageReader = MessageSerializationFactory.CreateMessageReader();
            using (MemoryStream stream = new MemoryStream(data))
            {
                try
                {
                    messageReader.Read(reference, messageMetadata, serializationInfo, stream,
                        metadataDictionary);
                }
                catch (System.Exception e)
                {
                    // The original exception is logged here and is not passed on as the inner
                    // exception of the thrown ServerModelException.
                    var message = $"Message {messageReference} cannot be deserialized for {reference} application";
                    Logger.Error(message, e);
                    throw new BrariVan.Synapse.Messaging.Server.Exception.ServerModelException(message);
                }
            }
        }

        /// <summary>
        /// The import check runs first, so an action that is neither imported nor exported reports
        /// the "not used" failure. The returned metadata is resolved against the source
        /// application.
        /// </summary>
        public IAction GetTargetActionMetadata(
            IApplicationReference sourceApplication, IApplicationReference targetApplication,
            IActionReference action)
        {
            if (!IsActionImported(sourceApplication, targetApplication, action))
            {
                throw new BrariVan.Synapse.Messaging.Server.Exception.ServerModelException(
                    string.Format("Metadata check failure: Action {0} is not used by {1}", action.Name,
                        sourceApplication));
            }

            if (!IsActionExported(targetApplication, action))
            {
                throw new BrariVan.Synapse.Messaging.Server.Exception.ServerModelException(
                    string.Format("Metadata check failure: Action {0} is not hosted by {1}", action.Name,
                        targetApplication));
            }

            return _metadataModel.Metadata.GetAction(action, sourceApplication);
        }

        public void EnsureApplicationEnabled(IApplicationReference application)
        {
            if (_metadataModel.Metadata.GetService(application) == null)
            {
                throw new BrariVan.Synapse.Messaging.Server.Exception.ServerModelException(
                    "Client application is unknown: " + application);
            }
        }

        public void EnsureStreaming(IAction action)
        {
            if (IsActionStreaming(action))
            {
                return;
            }

            throw new BrariVan.Synapse.Messaging.Server.Exception.ServerModelException(
                string.Format("Attempt to use a non-streaming Action {0} in streaming response", action));
        }

        private static bool IsActionStreaming(IAction actionMetadata)
        {
            return AttributeHelper.ReadActionAttribute<IStreamingActionAttribute>(actionMetadata) != null;
        }

        private bool IsActionExported(IApplicationReference application, IActionReference action)
        {
            IService service = _metadataModel.Metadata.GetService(application);
            if (service == null)
            {
                return false;
            }

            // A missing service makes the action count as not exported, rather than throwing.
            return service.ExportedActions.Contains(action);
        }

        private bool IsActionImported(IApplicationReference source, IApplicationReference target,
            IActionReference action)
        {
            IService service = _metadataModel.Metadata.GetService(source);
            if (service == null)
            {
                return false;
            }

            // SingleOrDefault throws InvalidOperationException if the source lists more than one
            // import entry for the same target application.
            IServiceActionEntry serviceEntry = service.ImportedActions.SingleOrDefault(x => x.Application.Equals(target));
            if (serviceEntry == null)
            {
                return false;
            }

            return serviceEntry.Actions.Contains(action);
        }
    }
}
