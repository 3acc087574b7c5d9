using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using System;

namespace BrariVan.Toolbar.DataAccess.AuthenticationService
{
    /// <summary>
    /// Represents a failure through login type change
    /// </summary>
    public class ChangeLoginTypeException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ChangeLoginTypeException"/> class with the reason, login type and message of the source of the exception
        /// </summary>
        /// <param name="reason">The reason</param>
        /// <param name="loginType">The login type</param>
        /// <param name="message">The message of the source of the exception</param>
        public ChangeLoginTypeException(ChangeLoginTypeReason reason, LoginType? loginType = null, string message = null)
        {
            // This Message property hides Exception.Message, so the base message stays at the
            // default text.
            Reason = reason;
            LoginType = loginType;
            Message = message;
        }

        /// <summary>
        /// Gets the reason
        /// </summary>
        public ChangeLoginTypeReason Reason { get; private set; }

        /// <summary>
        /// Gets the login type
        /// </summary>
        public LoginType? LoginType { get; private set; }

        /// <summary>
        /// Gets the message of the source of the exception
        /// </summary>
        public string Message { get; private set; }
    }
}
