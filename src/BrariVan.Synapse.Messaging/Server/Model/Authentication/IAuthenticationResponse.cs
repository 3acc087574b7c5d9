/*
 * Reports through a single flag whether authentication succeeded.
 */
using BrariVan.Synapse.Messaging.Server.Model.Request;

namespace BrariVan.Synapse.Messaging.Server.Model.Authentication
{
    internal interface IAuthenticationResponse : ITransit
    {
        bool Success { get; }
    }
}
