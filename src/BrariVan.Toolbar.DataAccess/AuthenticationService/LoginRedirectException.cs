/*
 * Exception that carries the location a login should be redirected to and a SecureIdState string;
 * both are set once in the constructor and exposed read-only.
 */
using System;

namespace BrariVan.Toolbar.DataAccess.AuthenticationService
{
    public class LoginRedirectException : Exception
    {
        private readonly LoginLocation _location;
        private readonly string _secureIdState;

        /// <summary>
        /// Calls the parameterless base constructor, so Message is the default exception text.
        /// </summary>
        public LoginRedirectException(string secureIdState, LoginLocation location)
        {
            _location = location;
            _secureIdState = secureIdState;
        }

        public string SecureIdState
        {
            get { return _secureIdState; }
        }

        public LoginLocation Location
        {
            get { return _location; }
        }
    }
}
