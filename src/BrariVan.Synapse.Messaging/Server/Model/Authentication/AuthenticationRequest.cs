/*
 * Carries an authentication request: the application, its client settings and an optional
 * application instance id. Accept passes the request to a model visitor.
 */
using System;

using BrariVan.Synapse.Messaging.Server.Exception;
using BrariVan.Synapse.Messaging.Server.Model.Request;
using BrariVan.Synapse.Messaging.Server.Protocol;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Messaging.Server.Model.Authentication
{
    internal sealed class AuthenticationRequest : BaseModel, IAuthenticationRequest
    {
        #region Ctor

        public AuthenticationRequest(Guid id, IApplicationReference application, IClientSettings settings, string applicationInstanceId)
            :
            base(id)
        {
            Settings = settings;
            // An empty string is stored as null, so readers only need to test
            // ApplicationInstanceId for null.
            ApplicationInstanceId = string.IsNullOrEmpty(applicationInstanceId) ? null : applicationInstanceId;
            Application = application;
        }

        #endregion

        #region IAuthenticationRequest Members
        
        public IClientSettings Settings { get; }

        public IApplicationReference Application { get; }

        public string ApplicationInstanceId { get; }

        #endregion

        #region IModel

        public void Accept(IModelTransitVisitor visitor)
        {
            // Dispatches to the visitor's overload for this type.
            visitor.Visit(this);
        }

        #endregion
    }
}
