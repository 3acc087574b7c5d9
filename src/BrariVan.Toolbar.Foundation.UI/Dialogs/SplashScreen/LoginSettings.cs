/*
 * Immutable set of options that a login dialog starts from: login mode, login type and initial
 * user name, plus an optional earlier exception, message, password and command. Each property has
 * a private setter that is assigned only in the constructor, so a value never changes after
 * construction. The four optional arguments default to null when they are left out.
 */
using System;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen
{
    public class LoginSettings
    {
        public LoginMode LoginMode { get; private set; }
        public LoginType LoginType { get; private set; }
        public string InitialUserName { get; private set; }
        public Exception PreviousLoginException { get; private set; }
        public string Message { get; private set; }
        public string Password { get; private set; }
        public string Command { get; private set; }

        public LoginSettings(
            LoginMode loginMode,
            LoginType loginType,
            string initialUserName,
            Exception previousLoginException = null, 
            string message = null,
            string password = null,
            string command = null
            )
        {
            LoginMode = loginMode;
            LoginType = loginType;
            InitialUserName = initialUserName;
            PreviousLoginException = previousLoginException;
            Message = message;
            Password = password;
            Command = command;
        }
    }
}
