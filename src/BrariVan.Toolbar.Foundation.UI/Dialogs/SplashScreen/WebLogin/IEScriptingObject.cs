/*
 * Object exposed to page script, as its region marks, whose lowercase public methods form the
 * script's API. It holds the login state the page reads: initial user name, login type as a script
 * code, keep-last-user flag, a one-shot message and password, and a command the page can also set.
 * Page events such as height changes, initialization, failure, login-type switches, contacts and
 * help are forwarded to the IWebLoginBrowserCallback. The static constructor builds the logger and
 * a two-way map between LoginType values and the codes used by the script.
 */
using System;
using System.Runtime.InteropServices;
using Common.Logging;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation.Collections;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.WebLogin
{
    [ComVisible(true)]
    public class IEScriptingObject
    {
        private static readonly ILog Log;

        private readonly IWebLoginBrowserCallback _browserCallback;
        private readonly string _initialUserName;
        private readonly bool _keepLastUser;
        private readonly string _loginType;
        private string _password;
        private string _currentUserName;
        private string _command;
        private string _message;

        /// <summary>
        /// The stylesheet is read from the embedded resource on the first getCss call and is then
        /// shared by every instance.
        /// </summary>
        private static readonly Lazy<string> _css = new Lazy<string>(() =>
            EmbeddedResourceHelper.GetFileContents("Dialogs.SplashScreen.WebLogin.WebLogin.css", true));

        private static readonly BiDictionary<LoginType, string> _loginTypeMap;

        public IEScriptingObject(IWebLoginBrowserCallback browserCallback, string initialUserName, LoginType loginType,
            bool keepLastUser, string initialMessage, string password = null, string command = null)
        {
            _browserCallback = browserCallback;
            _initialUserName = initialUserName;
            _keepLastUser = keepLastUser;
            // The enum is turned into its script code once here, so the login type must be one of
            // the six mapped in the static constructor.
            _loginType = _loginTypeMap[loginType];
            _message = initialMessage;
            _password = password;
            _command = command;
        }

        #region [CALLED FROM JS]

        public void setHeight(int height)
        {
            Log.DebugFormat("[CALLBACK] setHeight({0})", height);
            _browserCallback.SetHeight(height);
        }

        /// <summary>
        /// Always true, which lets the page tell that it is running inside this host.
        /// </summary>
        public bool isToolbar()
        {
            return true;
        }

        public void initialized()
        {
            Log.DebugFormat("[CALLBACK] initialized()");
            _browserCallback.Initialized();
        }

        public void failed()
        {
            Log.DebugFormat("[CALLBACK] failed()");
            _browserCallback.Failed();
        }

        public void initializing()
        {
            Log.DebugFormat("[CALLBACK] initializing()");
            _browserCallback.Initializing();
        }

        public void log(string text)
        {
            Log.Debug(text);
        }

        /// <summary>
        /// Read-once: the first call returns the initial message, and every later call returns null
        /// because nothing else sets it.
        /// </summary>
        public string getMessageAndClear()
        {
            var result = _message;
            _message = null;

            return result;
        }

        public string getUsername()
        {
            // A user name set by the page through setUsername takes precedence, and the
            // constructor's name is used only until then.
            var result = _currentUserName ?? _initialUserName;
            Log.DebugFormat("[CALLBACK] getUsername(), returning '{0}'", result);
            return result;
        }

        public string getMaskedUsername(string userName)
        {
            var masked = WebssoIdMasker.MaskWebSsoId(userName);
            Log.Debug($"[CALLBACK] getMaskedUsername({userName}), result '{masked}'");
            return masked;
        }


        public string getCommand()
        {
            var result = _command;
            Log.DebugFormat("[CALLBACK] getCommand(), returning '{0}'", result);
            return result;
        }

        public void setCommand(string command)
        {
            Log.DebugFormat("[CALLBACK] setCommand('{0}')", command);
            _command = command;
        }


        /// <summary>
        /// Read-once like the message, so the page gets the password a single time; the log records
        /// only whether it was null.
        /// </summary>
        public string getPassword()
        {
            var result = _password;
            _password = null;
            Log.DebugFormat("[CALLBACK] getPassword(), returning '{0}'", (result == null ? "null" : "not-null"));
            return result;
        }

        public void setUsername(string username)
        {
            Log.DebugFormat("[CALLBACK] setUsername('{0}')", username);
            _currentUserName = username;
        }

        public bool getKeepLastUser()
        {
            Log.DebugFormat("[CALLBACK] getKeepLastUser(), returning '{0}'", _keepLastUser);
            return _keepLastUser;
        }

        public string getLoginType()
        {
            Log.DebugFormat("[CALLBACK] getLoginType(), returning '{0}'", _loginType);
            return _loginType;
        }

        public string getCss()
        {
            Log.DebugFormat("[CALLBACK] Browser getCss(), returning css, length = '{0}'", _css.Value.Length);
            return _css.Value;
        }

        public void changeLoginType(string loginType, string message = null)
        {
            Log.DebugFormat("[CALLBACK] changeLoginType({0},{1})", loginType, message);
            // The reverse lookup turns the page's code back into the enum, for example "SECURID"
            // becomes LoginType.SecurId.
            _browserCallback.ChangeLoginType(_loginTypeMap.Reverse[loginType], message);
        }

        public void openContacts()
        {
            Log.DebugFormat("[CALLBACK] openContacts()");
            _browserCallback.OpenContacts();
        }

        public void showNortenoHelp()
        {
            Log.DebugFormat("[CALLBACK] showNortenoHelp()");
            // This passes the user name set by the page, which stays null until setUsername has
            // been called, not the initial name.
            _browserCallback.ShowNortenoHelp(_currentUserName);
        }

        #endregion


        /// <summary>
        /// The static constructor runs before any instance constructor, so the map already exists
        /// when the constructor reads it.
        /// </summary>
        static IEScriptingObject()
        {
            Log = LogManager.GetLogger<IEScriptingObject>();

            // Both sides must stay unique, because changeLoginType looks up values in reverse.
            _loginTypeMap = new BiDictionary<LoginType, string>
            {
                { LoginType.Password, "BASIC" },
                { LoginType.SecurId, "SECURID" },
                { LoginType.Smartcard, "SMARTCARD" },
                { LoginType.Digipass, "DIGIPASS" },
                { LoginType.NorteNo, "NORTENO" },
                { LoginType.AzureMFA, "AzureMFA" }
            };
        }
    }
}
