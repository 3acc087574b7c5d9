using System;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.DataAccess.AuthenticationService;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login
{
    static class FailedLoginAnalyticsHelper
    {
        /// <summary>
        /// Only LoginException carries a specific error type; any other exception counts as a
        /// technical error.
        /// </summary>
        public static LoginErrorType ExtractLoginErrorType(Exception exception)
        {
            if (exception is LoginException l)
                return l.ErrorType;
            return LoginErrorType.TechnicalError;
        }

        public static LoginResult ConvertLoginErrorType(LoginErrorType loginErrorType)
        {
            switch (loginErrorType)
            {
                case LoginErrorType.UserLockedOut: return LoginResult.ErrorUsernameIsDisabled;
                case LoginErrorType.UserWithoutPin: return LoginResult.ErrorSecureIdPinNeedsRequest;
                // Wrong credentials and an inactive login report the same analytics result.
                case LoginErrorType.WrongCredentials:
                case LoginErrorType.InactiveLogin: return LoginResult.ErrorUsernameOrPasswordIsWrong;
                case LoginErrorType.NetworkError: return LoginResult.ErrorTechnicalProblem;
                case LoginErrorType.WrongPin: return LoginResult.ErrorSecureidRsa;
                // Any error type not listed, including TechnicalError, is reported as ErrorOther
                // rather than as a technical problem.
                default: return LoginResult.ErrorOther;
            }
        }
    }
}
