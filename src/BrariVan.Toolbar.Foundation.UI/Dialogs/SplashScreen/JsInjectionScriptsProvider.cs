using System;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen
{
    /// <summary>
    /// Provides JS scripts as a string through lazy initialization.
    /// Initialization is performed using a file via Embedded Resource.
    /// Note: Lazy initialization is performed on an as-needed basis
    ///       so the string representation is not generated until the
    ///       first reference to the script in question (WebSso or AzureMFA)
    ///
    ///       The file itself is a .js file in an Embedded Resource
    ///       and can be found within the 'WebLogin' directory under
    ///       'WebSso' or 'AzureMFA' for the latter.
    /// </summary>
    [ManualRegistration]
    internal static class JsInjectionScriptsProvider
    {
        private const string ScriptFileName = "WebLogin.js";
        private const string WebssoScriptResourceName = "Dialogs.SplashScreen.WebLogin.WebSso.WebLogin.js";
        private const string AzureMfaScriptResourceName = "Dialogs.SplashScreen.WebLogin.AzureMFA.WebLogin.js";

        /// <summary>
        /// AzureMFA gets its own script; every other login type falls back to the WebSso script.
        /// </summary>
        public static string GetWebLoginJsInjection(LoginType loginType)
        {
            if (loginType == LoginType.AzureMFA)
                return AzureMfa.Value;

            return WebSsoScript.Value;
        }

        /// <summary>
        /// Lazy&lt;string&gt; is thread-safe by default, so each resource is read at most once,
        /// even if it is first accessed from several threads.
        /// </summary>
        public static Lazy<string> WebSsoScript { get; } = new Lazy<string>(() =>
            EmbeddedResourceHelper.GetFileContents(WebssoScriptResourceName, true));

        public static Lazy<string> AzureMfa { get; } = new Lazy<string>(() =>
            EmbeddedResourceHelper.GetFileContents(AzureMfaScriptResourceName, true));
    }
}
