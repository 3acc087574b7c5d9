/*
 * Abstract IAuthenticationResponse with fixed values: Id is always Guid.Empty and Success always
 * false. Accept is left to derived classes.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using BrariVan.Synapse.Messaging.Server.Exception;
using BrariVan.Synapse.Messaging.Server.Model.Request;

namespace BrariVan.Synapse.Messaging.Server.Model.Authentication
{
    [ExcludeFromCodeCoverage]
    internal abstract class BaseAuthenticationResponseContract : IAuthenticationResponse
    {
        public Guid Id
        {
            get
            {
                return Guid.Empty;
            }
        }

        public abstract void Accept(IModelTransitVisitor visitor);

        /// <summary>
        /// Explicit implementation, so Success can be read only through the IAuthenticationResponse
        /// interface.
        /// </summary>
        bool IAuthenticationResponse.Success
        {
            get
            {
                return false;
            }
        }
    }
}
