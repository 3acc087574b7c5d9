/*
 * Signals that a requested application cannot be reached, carrying an
 * ApplicationUnavailabilityKind that says why.
 */
using BrariVan.Synapse.Messaging.Server.Exception;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Messaging.Server.Model
{
    internal sealed class ApplicationUnavailableException : ServerModelException
    {
        private readonly ApplicationUnavailabilityKind _unavailabilityKind;

        /// <summary>
        /// ApplicationControlModel uses this with OnlineInstanceUnavailable when nothing is online
        /// or launching for the target instance.
        /// </summary>
        public ApplicationUnavailableException(
            IApplicationInstanceReference appInstanceReference,
            ApplicationUnavailabilityKind unavailabilityKind)
            : base($"Application instance {appInstanceReference} is offline")
        {
            _unavailabilityKind = unavailabilityKind;
        }

        /// <summary>
        /// Used for application-level failures; ApplicationControlModel passes the launch exception
        /// as innerException with kind LaunchFailed.
        /// </summary>
        public ApplicationUnavailableException(
            IApplicationReference appReference,
            System.Exception innerException,
            ApplicationUnavailabilityKind unavailabilityKind)
            : base($"Application {appReference} is unavailable", innerException)
        {
            _unavailabilityKind = unavailabilityKind;
        }

        public ApplicationUnavailabilityKind UnavailabilityKind => _unavailabilityKind;
    }
}
