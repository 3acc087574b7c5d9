/*
 * Holds an action's reference, its input and output message references, an optional timeout and
 * its kind, all fixed by the constructor.
 */
using System;
using JetBrains.Annotations;

namespace BrariVan.Synapse.Client.Internal
{
    internal class ActionInfo
    {
        public ActionInfo([CanBeNull] ActionReference actionReference, MessageReference inputMessageReference, MessageReference outputMessageReference, TimeSpan? timeout, ActionKind kind)
        {
            Reference = actionReference;
            InputMessageReference = inputMessageReference;
            OutputMessageReference = outputMessageReference;
            Timeout = timeout;
            Kind = kind;
        }
        public MessageReference InputMessageReference { get; private set; }
        public MessageReference OutputMessageReference { get; private set; }
        /// <summary>
        /// May be null, as the constructor parameter allows.
        /// </summary>
        [CanBeNull]
        public ActionReference Reference { get; private set; }
        /// <summary>
        /// Nullable; no value is substituted here when it is absent.
        /// </summary>
        public TimeSpan? Timeout { get; private set; }
        public ActionKind Kind { get; private set; }
    }
}
