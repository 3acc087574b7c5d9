/*
 * Carries what a connecting application presents for authentication: its client settings, its
 * application reference and an instance id string.
 */
using BrariVan.Synapse.Messaging.Server.Model.Request;
using BrariVan.Synapse.Messaging.Server.Protocol;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Messaging.Server.Model.Authentication
{
    internal interface IAuthenticationRequest : ITransit
    {
        IClientSettings Settings { get; }
        IApplicationReference Application { get; }
        string ApplicationInstanceId { get; }
    }
}
