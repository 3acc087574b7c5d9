/*
 * Holds the boolean outcome of an authentication under the model id given to the constructor.
 */
using System;

using BrariVan.Synapse.Messaging.Server.Exception;
using BrariVan.Synapse.Messaging.Server.Model.Request;

namespace BrariVan.Synapse.Messaging.Server.Model.Authentication
{
    internal sealed class AuthenticationResponse : BaseModel, IAuthenticationResponse
    {
        #region Ctor

        public AuthenticationResponse(Guid id, bool result)
            :
            base(id)
        {
            Success = result;
        }

        #endregion

        #region IAuthenticationResponse Members

        /// <summary>
        ///     Authentication result is a boolean.
        /// </summary>
        public bool Success { get; private set; }

        #endregion

        #region IModel

        public void Accept(IModelTransitVisitor visitor)
        {
            // Responses are not visited. Every call throws ServerModelException naming the
            // visitor's type.
            throw new ServerModelException(string.Format("Does not accept visitor {0}", visitor.GetType()));
        }

        #endregion
    }
}
