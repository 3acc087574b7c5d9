/*
 * Groups the WebSSO URIs for password reset, password change, expired-password change, security
 * questions and security awareness.
 */
using System;

namespace BrariVan.Toolbar.Foundation
{
    public interface IWebSsoOperationsConfig
    {
        Uri ResetUri { get; }
        Uri ChangeUri { get; }
        Uri ChangeExpiredUri { get; }
        Uri SetSecurityQuestionUri { get; }
        Uri SecurityAwarenessUri { get; }
    }
}
