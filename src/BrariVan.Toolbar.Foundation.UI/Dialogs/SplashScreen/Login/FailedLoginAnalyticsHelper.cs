/*
 * Maps login failures to analytics results. An exception becomes a LoginErrorType, which then
 * becomes a LoginResult.
 */
using System;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.DataAccess.AuthenticationService;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login
{
    static class FailedLoginAnalyticsHelper
    {
        public static LoginErrorType ExtractLoginErrorType(Exception exception)
        {
            // Only a LoginException carries an error type; any other exception, such as an
            // InvalidOperationException, counts as Unknown.
            if (exception is LoginException l)
                return l.ErrorType;
            return LoginErrorType.Unknown;
        }

        public static LoginResult ConvertLoginErrorType(LoginErrorType loginErrorType)
        {
            switch (loginErrorType)
            {
                case LoginErrorType.AccountLocked: return LoginResult.AccountLocked;
                case LoginErrorType.NewPinRejected: return LoginResult.AuthenticationFailure;
                // Invalid credentials and an unauthenticated user both report as InvalidPassword.
                // NewPinRejected, TooLongPasscode, Unknown and any other value fall to
                // AuthenticationFailure.
                case LoginErrorType.InvalidCredentials:
                case LoginErrorType.NotAuthenticatedUser: return LoginResult.InvalidPassword;
                case LoginErrorType.ConnectivityError: return LoginResult.ConnectivityFailure;
                case LoginErrorType.TooLongPasscode: return LoginResult.AuthenticationFailure;
                default: return LoginResult.AuthenticationFailure;
            }
        }
    }
}
