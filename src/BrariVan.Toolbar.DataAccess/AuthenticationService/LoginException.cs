/*
 * Signals a failed login and carries a LoginErrorType, and optionally the user name.
 * IsConnectivityOrServerError lets callers separate network or server failures from other errors.
 * The constructor that takes an inner exception leaves UserName null. The serialization
 * constructor restores only the base Exception data, so ErrorType and UserName return to their
 * defaults after deserialization.
 */
using System;
using System.Runtime.Serialization;
using JetBrains.Annotations;

namespace BrariVan.Toolbar.DataAccess.AuthenticationService
{
    [Serializable]
    public class LoginException : Exception
    {
        public LoginErrorType ErrorType { get; private set; }
        public string UserName { get; private set; }

        public bool IsConnectivityOrServerError
        {
            // WebSSOError counts with connectivity errors as a server-side failure rather than a
            // credential problem.
            get { return ErrorType == LoginErrorType.ConnectivityError || ErrorType == LoginErrorType.WebSSOError; }
        }

        [UsedImplicitly]
        public LoginException(string message, LoginErrorType errorType, string userName = null)
            : base(message)
        {
            ErrorType = errorType;
            UserName = userName;
        }

        [UsedImplicitly]
        public LoginException(string message, LoginErrorType errorType, Exception inner)
            : base(message, inner)
        {
            ErrorType = errorType;
        }

        /// <summary>
        /// Leaves ErrorType at its default, the first member.
        /// </summary>
        public LoginException(string message)
            : base(message)
        {
        }

        protected LoginException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
