/*
 * Turns a fault message received from the remote side into a local protocol exception. It keeps
 * the original message, the fault type mapped from its DTO and the remote stack trace, which is
 * never null.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using BrariVan.Synapse.Client.Protocol.Internal;
using BrariVan.Synapse.Messaging.ProtocolV1;
using JetBrains.Annotations;

namespace BrariVan.Synapse.Client.Protocol
{
    internal class RemoteProtocolException : ProtocolException
    {
        [NotNull]
        private string remoteStackTrace;

        /// <summary>
        /// Chains to the two-argument constructor with no inner exception.
        /// </summary>
        internal RemoteProtocolException([NotNull] FaultMessage faultMessage)
            : this(faultMessage, null)
        {
        }

        /// <summary>
        /// The exception text embeds type, reason and remote stack trace: a fault of type T with
        /// reason R reads "Fault message of type T received: R", followed by the trace on the lines
        /// after it.
        /// </summary>
        internal RemoteProtocolException([NotNull] FaultMessage faultMessage, [CanBeNull] Exception ex)
            : base(
                string.Format(
                    "Fault message of type {0} received: {1}\nRemote stack trace:\n{2}",
                    faultMessage.Type,
                    faultMessage.Reason,
                    faultMessage.StackTrace),
                ex)
        {
            this.OriginalMessage = faultMessage;
            this.RemoteFaultType = ProtocolDtoMapper.FromDto(faultMessage.Type);
            // A null stack trace is stored as an empty string, so the RemoteStackTrace getter
            // never throws.
            this.RemoteStackTrace = faultMessage.StackTrace ?? string.Empty;
        }

        public RemoteFaultType RemoteFaultType { get; private set; }

        [NotNull]
        public string RemoteStackTrace
        {
            get
            {
                return this.remoteStackTrace
                           ?? throw new InvalidOperationException(
                                  "[NullGuard] Return value of property 'System.String BrariVan.Synapse.Client.Protocol.RemoteProtocolException::RemoteStackTrace()' is null.");
            }

            private set
            {
                this.remoteStackTrace = value;
            }
        }

        internal FaultMessage OriginalMessage { get; private set; }
    }
}
