/*
 * Converts reference types between the client model and the metadata model, in both directions, as
 * extension methods. Client references hold namespace, name and version as flat values, while
 * metadata references nest name and version inside a NameReference, so each mapping repacks those
 * values. Application instance references reuse the application mappings for their application
 * part, and the conversion to the client model also converts the broker, which may be null.
 */
using static BrariVan.Synapse.Model.Extensions.ActionExtensions;
using ApplicationReferenceClient = BrariVan.Synapse.Client.ApplicationReference;
using ApplicationReferenceMetadata = BrariVan.Synapse.Model.References.ApplicationReference;
using IApplicationReferenceMetadata = BrariVan.Synapse.Model.References.IApplicationReference;
using ApplicationInstanceReferenceClient = BrariVan.Synapse.Client.ApplicationInstanceReference;
using ApplicationInstanceReferenceMetadata = BrariVan.Synapse.Model.References.ApplicationInstanceReference;
using IApplicationInstanceReferenceMetadata = BrariVan.Synapse.Model.References.IApplicationInstanceReference;
using ActionReferenceMetadata = BrariVan.Synapse.Model.References.ActionReference;
using ActionReferenceClient = BrariVan.Synapse.Client.ActionReference;
using IActionReferenceMetadata = BrariVan.Synapse.Model.References.IActionReference;
using MessageReferenceClient = BrariVan.Synapse.Client.MessageReference;
using MessageReferenceMetadata = BrariVan.Synapse.Model.References.MessageReference;
using IMessageReferenceMetadata = BrariVan.Synapse.Model.References.IMessageReference;
using BrariVan.Synapse.Client;
using static BrariVan.Synapse.Client.ActionKind;
using BrokerReferenceClient = BrariVan.Synapse.Client.BrokerReference;
using BrokerReferenceMetadata = BrariVan.Synapse.Model.References.BrokerReference;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.WebBrowser.Internal
{
    internal static class MetadataModelMapper
    {
        public static IApplicationReferenceMetadata ToMetadataModel(
            this ApplicationReferenceClient applicationReference)
        {
            // A client reference with namespace N, name A and version V becomes a metadata
            // reference with namespace N and NameReference(A, V).
            return new ApplicationReferenceMetadata(applicationReference.Namespace,
                new NameReference(applicationReference.Name, applicationReference.Version));
        }

        public static ApplicationReferenceClient ToClientModel(
            this IApplicationReferenceMetadata applicationReference)
        {
            return new ApplicationReferenceClient(applicationReference.Namespace, applicationReference.Name.Name,
                applicationReference.Name.Version);
        }

        public static IApplicationInstanceReferenceMetadata ToMetadataModel(
            this ApplicationInstanceReferenceClient applicationInstanceReference)
        {
            // Only the application and instance number are passed; a broker held by the client
            // reference is not carried into the metadata reference.
            return new ApplicationInstanceReferenceMetadata(ToMetadataModel(applicationInstanceReference.Application),
                applicationInstanceReference.Instance);
        }

        public static ApplicationInstanceReferenceClient ToClientModel(
            this IApplicationInstanceReferenceMetadata applicationInstanceReference)
        {
            // The broker goes through the IBrokerReference overload below, which turns a null
            // broker into a null client broker instead of throwing.
            return new ApplicationInstanceReferenceClient(ToClientModel(applicationInstanceReference.Application),
                applicationInstanceReference.Instance, ToClientModel(applicationInstanceReference.Broker));
        }

        public static BrokerReferenceClient ToClientModel(
            this IBrokerReference brokerReference)
        {
            // A null return lets instance references with no broker map without a special case in
            // the caller.
            if (brokerReference == null)
                return null;

            // Only the Id is taken from the metadata broker; the second client value is always set
            // to an empty string.
            return new BrokerReferenceClient(brokerReference.Id, string.Empty);
        }

        public static IActionReferenceMetadata ToMetadataModel(this ActionReferenceClient actionReference)
        {
            return new ActionReferenceMetadata(actionReference.Namespace,
                new NameReference(actionReference.Name, actionReference.Version));
        }

        public static ActionReferenceClient ToClientModel(this IActionReferenceMetadata applicationReference)
        {
            // Unpacks the nested NameReference into separate name and version values, the reverse
            // of ToMetadataModel for actions.
            return new ActionReferenceClient(applicationReference.Namespace, applicationReference.Name.Name,
                applicationReference.Name.Version);
        }

        public static IMessageReferenceMetadata ToMetadataModel(this MessageReferenceClient messageReference)
        {
            // Same repacking as for applications and actions: namespace stays flat, name and
            // version go into a NameReference.
            return new MessageReferenceMetadata(messageReference.Namespace,
                new NameReference(messageReference.Name, messageReference.Version));
        }

        public static MessageReferenceClient ToClientModel(this IMessageReferenceMetadata messageReference)
        {
            return new MessageReferenceClient(messageReference.Namespace, messageReference.Name.Name, messageReference.Name.Version);
        }
    }
}
