/*
 * Holds the identity a client connects with: an application reference that must not be null and an
 * application instance id that is not checked. The constructor rejects a null reference and the
 * getter checks it again. ToString renders both values as name/value pairs, which
 * MessagingConnectionFactory writes into its connect log lines.
 */
using System;

namespace BrariVan.Synapse.Client.Protocol
{
    internal sealed class ClientIdentity
    {
        private readonly ApplicationReference _applicationReference;

        public ClientIdentity(ApplicationReference applicationReference, string applicationInstanceId)
        {
            if (applicationReference == null)
            {
                throw new ArgumentNullException("applicationReference", "[NullGuard] applicationReference is null.");
            }

            _applicationReference = applicationReference;
            ApplicationInstanceId = applicationInstanceId;
        }

        public ApplicationReference ApplicationReference
        {
            get
            {
                // The cast to object makes this a plain reference check, so any == operator
                // defined on ApplicationReference is not used here.
                if ((object) _applicationReference == null)
                {
                    throw new InvalidOperationException("[NullGuard] Return value of property 'BrariVan.Synapse.Client.ApplicationReference BrariVan.Synapse.Client.Protocol.ClientIdentity::ApplicationReference()' is null.");
                }

                return _applicationReference;
            }
        }

        /// <summary>
        /// No null check is made on this value, so it may be null; string.Format then renders it as
        /// an empty string.
        /// </summary>
        public string ApplicationInstanceId { get; }

        public override string ToString()
        {
            // Each value is formatted by its own ToString. For example, an instance id of "7"
            // gives "ApplicationReference: <reference text>, ApplicationInstanceId: 7".
            return string.Format("{0}: {1}, {2}: {3}", "ApplicationReference", ApplicationReference, "ApplicationInstanceId", ApplicationInstanceId) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.String BrariVan.Synapse.Client.Protocol.ClientIdentity::ToString()' is null.");
        }
    }
}
