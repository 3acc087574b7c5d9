/*
 * Exception carrying the session plus an optional user name and password, all set only by the
 * constructor; no message is passed to the base, so Message is the default.
 */
using System;
using JetBrains.Annotations;
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.DataAccess.AuthenticationService
{
    [PublicAPI]
    public class SecurityQuestionsNotSetException : Exception
    {
        [UsedImplicitly]
        public SecurityQuestionsNotSetException(ISession session, string userName = null, string password = null)
        {
            Session = session;
            UserName = userName;
            Password = password;
        }

        public ISession Session { get; private set; }
        public string UserName { get; private set; }
        public string Password { get; private set; }
    }

}
