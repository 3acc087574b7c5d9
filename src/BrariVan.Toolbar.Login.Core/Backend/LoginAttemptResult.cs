/*
 * Holds the outcome of one login attempt. Success depends only on a non-null Session, not on
 * ErrorType.
 */
using System.Security;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.Login.Core.Backend
{
    public class LoginAttemptResult
    {
        public ISession Session { get; set; }

        public bool IsSuccessful => Session != null;

        public LoginErrorType? ErrorType { get; set; }
    }
}
