/*
 * Holds the fixed description of one action: its reference, optional input and output message
 * references, an optional timeout and its kind, all set once by the constructor.
 */
namespace BrariVan.Synapse.Client.Internal
{
    using System;
    using BrariVan.Synapse;
    using JetBrains.Annotations;
    using Synapse;

    internal class ActionInfo
    {
        public ActionInfo(
            ActionReference actionReference,
            MessageReference inputMessageReference,
            MessageReference outputMessageReference,
            TimeSpan? timeout,
            ActionKind kind)
        {
            Reference = actionReference;
            InputMessageReference = inputMessageReference;
            OutputMessageReference = outputMessageReference;
            Timeout = timeout;
            Kind = kind;
        }

        /// <summary>
        /// Setters are private, so an instance does not change after construction; null message
        /// references and a null timeout are allowed.
        /// </summary>
        [CanBeNull]
        public MessageReference InputMessageReference { get; private set; }

        [CanBeNull]
        public MessageReference OutputMessageReference { get; private set; }

        [NotNull]
        public ActionReference Reference { get; private set; }

        [CanBeNull]
        public TimeSpan? Timeout { get; private set; }

        public ActionKind Kind { get; private set; }
    }
}
