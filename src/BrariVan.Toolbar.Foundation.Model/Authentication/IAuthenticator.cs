/*
 * Runs one authentication, optionally given the previous login's exception, and returns a session.
 */
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.Authentication
{
    public interface IAuthenticator
    {
        Task<ISession> PerformAuthentication(Exception previousLoginException = null);
    }
}
