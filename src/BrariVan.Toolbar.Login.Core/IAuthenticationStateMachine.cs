/*
 * Contract that runs an authentication context through login steps and returns the resulting
 * context. NextStep passes each IStep to listeners.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Login.Core.Steps.Base;

namespace BrariVan.Toolbar.Login.Core
{
    public interface IAuthenticationStateMachine
    {
        event Action<IStep> NextStep;
        Task<AuthenticationContext> Run(AuthenticationContext authenticationContext, CancellationToken cancellationToken);
    }
}
