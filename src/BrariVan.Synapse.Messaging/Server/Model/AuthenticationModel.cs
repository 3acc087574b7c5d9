/*
 * Authenticates a connecting application by checking that the metadata model has a service for the
 * requested application. The check runs synchronously, and its result is wrapped in an already
 * completed task. Both outcomes produce an AuthenticationResponse carrying the request id,
 * addressed back to the same connection, and neither outcome throws for an unknown application.
 */
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Messaging.Server.Connection;
using BrariVan.Synapse.Messaging.Server.Model.Authentication;
using BrariVan.Synapse.Messaging.Server.Model.Request;
using BrariVan.Synapse.Threading;
using BrariVan.Synapse.Messaging.Server.Utility;

namespace BrariVan.Synapse.Messaging.Server.Model
{
    internal sealed class AuthenticationModel : IAuthenticationModel
    {
        private static readonly ILog Logger = LogManager.GetLogger<AuthenticationModel>();

        private readonly IMetadataModel _metadataModel;
        
        public AuthenticationModel(IMetadataModel model)
        {
            _metadataModel = model;
        }

        public Task<Response> AuthenticateApplicationAsync(IMessagingConnection connection, IAuthenticationRequest request)
        {
            return TaskHelper.FromResult(AuthenticateApplication(connection, request));
        }

        private Response AuthenticateApplication(IMessagingConnection connection, IAuthenticationRequest request)
        {
            // A null service lookup is the only failure case; the caller learns of it through the
            // false flag in the response rather than through an exception.
            if (_metadataModel.Metadata.GetService(request.Application) == null)
            {
                Logger.InfoFormat("Application {0}({1}) authentication failed",
                    request.Application, connection);
                var authenticationFailedResponse = new AuthenticationResponse(request.Id, false);
                return new Response(connection, authenticationFailedResponse);
            }
            Logger.InfoFormat("Application {0}({1}) authentication passed",
                request.Application, connection);

            var response = new AuthenticationResponse(request.Id, true);
            return new Response(connection, response);
        }
    }
}
