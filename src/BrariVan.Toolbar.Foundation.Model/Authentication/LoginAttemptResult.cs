/*
 * Pairs the outcome type of a login attempt with the credential used; the constructor passes the
 * credential to Argument.RequireNotNull before storing both.
 */
using System.Net;

namespace BrariVan.Toolbar.Foundation.Model.Authentication
{
    public sealed class LoginAttemptResult
    {
        public LoginAttemptResult(LoginAttemptResultType resultType, NetworkCredential credential)
        {
            Argument.RequireNotNull(credential, "credential");

            ResultType = resultType;
            Credential = credential;
        }

        public LoginAttemptResultType ResultType { get; private set; }
        public NetworkCredential Credential { get; private set; }
    }
}
