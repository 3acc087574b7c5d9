/*
 * Immutable pairing of a required application reference with an instance id, which
 * MessagingConnectionFactory.Create takes as the identity a client connects under. Its string form
 * appears in that method's connect log messages.
 */
using System;

namespace BrariVan.Synapse.Client.Protocol
{
    internal sealed class ClientIdentity
    {
        #region Fields
        private readonly ApplicationReference _applicationReference;
        #endregion

        #region Constructors
        public ClientIdentity(ApplicationReference applicationReference, string applicationInstanceId)
        {
            // Only the reference is checked; applicationInstanceId may be null and is stored as
            // given.
            if (applicationReference == null)
                throw new ArgumentNullException("applicationReference", "[NullGuard] applicationReference is null.");

            this._applicationReference = applicationReference;
            this.ApplicationInstanceId = applicationInstanceId;
        }
        #endregion

        #region Properties
        public ApplicationReference ApplicationReference
        {
            get => this._applicationReference ?? throw new InvalidOperationException("[NullGuard] Return value of property 'BrariVan.Synapse.Client.ApplicationReference BrariVan.Synapse.Client.Protocol.ClientIdentity::ApplicationReference()' is null.");
        }

        public string ApplicationInstanceId { get; }
        #endregion

        #region Methods
        public override string ToString()
        {
            // Produces for example "ApplicationReference: X, ApplicationInstanceId: abc", where X
            // is the reference's own ToString; a null instance id formats as an empty string.
            return string.Format("{0}: {1}, {2}: {3}", "ApplicationReference", this.ApplicationReference, "ApplicationInstanceId", this.ApplicationInstanceId) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.String BrariVan.Synapse.Client.Protocol.ClientIdentity::ToString()' is null.");
        }
        #endregion
    }
}
