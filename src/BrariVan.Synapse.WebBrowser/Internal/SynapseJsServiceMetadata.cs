/*
 * Holds one action together with its host, resolved input and output messages and effective
 * timeout, all set once in the constructor and read-only afterwards. SynapseJsMetadataService
 * builds it from its metadata dictionary, and SynapseJsHostedAction reads its references to build
 * client action metadata.
 */
using System;

using BrariVan.Synapse.Model.Entities;
using BrariVan.Synapse.Model.Extensions;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.WebBrowser.Internal
{
    /// <summary>
    /// Immutable view of one action with its resolved messages and effective timeout.
    /// </summary>
    public sealed class SynapseJsServiceMetadata
    {
        /// <summary>
        /// A null action fails here with NullReferenceException when its message references are
        /// read; every other argument is stored as given.
        /// </summary>
        public SynapseJsServiceMetadata(
            IApplicationInstanceReference host,
            IActionReference actionReference,
            IAction action,
            TimeSpan timeout,
            IMessage inputMessage,
            IMessage outputMessage)
        {
            Host = host;
            ActionReference = actionReference;
            Action = action;
            // The message references come from the action, not from the message objects passed in.
            InputMessageReference = action.InputMessage;
            InputMessage = inputMessage;
            OutputMessageReference = action.OutputMessage;
            OutputMessage = outputMessage;
            // Callers pass the action's timeout already resolved against the service's default.
            Timeout = timeout;
        }

        public IApplicationInstanceReference Host { get; }

        public IActionReference ActionReference { get; }

        public IAction Action { get; }

        public TimeSpan Timeout { get; }

        public IMessageReference InputMessageReference { get; }

        public IMessage InputMessage { get; }

        public IMessageReference OutputMessageReference { get; }

        public IMessage OutputMessage { get; }

        public override string ToString()
        {
            // IsStreaming is evaluated from the action on every call.
            return $"Host: {Host}, Action: {ActionReference}, InputMessage: {InputMessageReference}, OutputMessage: {OutputMessageReference}, IsStreaming: {Action.IsStreaming()}";
        }
    }
}
