/*
 * Supplies the header texts, the app icon and a command for choosing another login type on the
 * login splash screen. In primary mode, or in secondary mode with no app, the main text is the
 * fixed prefix plus the login type text. In secondary mode with an app, the app name goes on top
 * and the login type text below it. The command only invokes the callback given to the
 * constructor.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login;
using Microsoft.Xaml.Behaviors.Core;
using System;
using System.Windows.Input;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Headers
{
    [ManualRegistration]
    class LoginSwitchHeaderViewModel : ILoginSwitchHeaderViewModel
    {
        private LoginType _loginType;
        public LoginMode LoginMode { get; }
        public ILaunchable App { get; }

        public LoginSwitchHeaderViewModel(LoginMode loginMode, LoginType loginType, Action onOtherLoginTypes, ILaunchable app)
        {
            LoginMode = loginMode;
            App = app;
            OtherLoginTypesCommand = new ActionCommand(onOtherLoginTypes);
            _loginType = loginType;
        }

        /// <summary>
        /// Unlisted login types throw. MainText reads this in primary mode and whenever App is
        /// null, so a new LoginType value needs a case here.
        /// </summary>
        private string GetLoginTypeString()
        {
            switch (_loginType)
            {
                case LoginType.Password:
                    return "Password";
                case LoginType.SecurId:
                    return "RSA SecurID";
                case LoginType.Smartcard:
                    return "Smartcard G&D";
                case LoginType.Digipass:
                    return "Digipass";
                case LoginType.NorteNo:
                    return "DB Secure Authenticator";
                case LoginType.AzureMFA:
                    return "Microsoft Authenticator";
                default:
                    throw new ArgumentOutOfRangeException(nameof(_loginType), _loginType, "Unsupported login type");
            }
        }

        public string MainText
        {
            get
            {
                if (LoginMode == LoginMode.Primary)
                    return "Autobahn: " + LoginTypeText;

                // Secondary mode without an app, using Password, reads 'Autobahn: Secondary Login
                // with Password'.
                if (App == null)
                    return "Autobahn: " + LoginTypeText;

                return App.Name;
            }
        }

        public string SecondaryText
        {
            get
            {
                if (LoginMode == LoginMode.Primary)
                    return null;

                if (App == null)
                    return null;

                return LoginTypeText;
            }
        }

        public byte[] AppIconData
        {
            get
            {
                if (LoginMode == LoginMode.Primary)
                    return null;

                return App?.ImageData;
            }
        }

        /// <summary>
        /// The wording depends only on the mode. Primary gives 'Login with Digipass' and secondary
        /// gives 'Secondary Login with Digipass'.
        /// </summary>
        private string LoginTypeText
        {
            get
            {
                string loginType = GetLoginTypeString();
                if (LoginMode == LoginMode.Primary)
                {
                    return $"Login with {loginType}";
                }
                return $"Secondary Login with {loginType}";
            }
        }

        public ICommand OtherLoginTypesCommand { get; private set; }
    }
}
