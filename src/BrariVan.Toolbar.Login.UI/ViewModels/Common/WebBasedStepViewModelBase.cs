/*
 * Shared logic for login steps done in an embedded web page. Subclasses supply the starting URL.
 * When navigation finishes, the page's cookies go to NavigationCompleted, which takes the
 * URL-decoded "saml" cookie and an optional last-login time and passes them with the login type to
 * the step. A missing token, any exception or a failed navigation all end in the same generic
 * error shown by the step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Common.Logging;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Login.Core.Steps.Base;
using BrariVan.Toolbar.Login.UI.ViewModels.Common;
using Microsoft.Web.WebView2.Core;

namespace  BrariVan.Toolbar.Login.UI.ViewModels.Common
{
    public abstract class WebBasedStepViewModelBase : StepViewModel<WebBasedStep>
    {
        private static readonly ILog Log = LogManager.GetLogger<WebBasedStepViewModelBase>();
        private readonly ICommandLineArguments _commandLineArguments;

        public abstract Uri GetStartingUrl();

        protected WebBasedStepViewModelBase(WebBasedStep step,
            IToolbarContext toolbarContext,
            ICommandLineArguments commandLineArguments,
            IToolbarUIFeedbackService toolbarUIFeedbackService)
            : base(step, toolbarContext, toolbarUIFeedbackService)
        {
            _commandLineArguments = commandLineArguments;
        }

        /// <summary>
        /// Both flags come straight from the command-line arguments on each access.
        /// </summary>
        public bool EmulateWebLoginFailure => _commandLineArguments.EmulateWebLoginFailure;
        public bool DebugLoginWebPage => _commandLineArguments.DebugLoginWebPage;
        
        public void NavigationCompleted(List<CoreWebView2Cookie> cookies, LoginType loginType)
        {
            try
            {
                var samlCookie = cookies?.FirstOrDefault(cookie => cookie.Name == "saml");

                if (samlCookie == null)
                {
                    Log.Error("Cookie 'saml' not found.");

                    OnError();

                    return;
                }

                Log.Info($"Cookie 'saml' found. Length: {samlCookie.Value.Length}");

                // Defaults to now, so a missing, unreadable or out-of-range lastLoginTime cookie
                // still leaves a value for the step.
                var lastLoginTime = DateTime.Now;
                try
                {
                    // The cookie counts only if its Domain equals the server Uri's Authority,
                    // which includes the port when it is not the scheme's default.
                    var lastLoginCookie = cookies?.FirstOrDefault(cookie => cookie.Name == "lastLoginTime"
                        && cookie.Domain == _toolbarContext.Location.ToolbarServerUri.Authority);

                    if (lastLoginCookie == null)
                    {
                        Log.Warn("Cookie 'lastLoginTime' is not present. Will display current time as last login time.");
                    }
                    else
                    {
                        Log.Info("Cookie 'lastLoginTime' is present and shows '" + lastLoginCookie.Value + "'.");

                        long lastLoginDateTime;
                        // The TryParse result is ignored: a non-numeric value leaves 0, which maps
                        // to the Unix epoch.
                        long.TryParse(lastLoginCookie.Value, out lastLoginDateTime);

                        // The value is read as milliseconds since the Unix epoch, and DateTime
                        // keeps the UTC clock time of that instant. FromUnixTimeMilliseconds
                        // throws for out-of-range values, and the catch below handles that.
                        lastLoginTime = DateTimeOffset.FromUnixTimeMilliseconds(lastLoginDateTime).DateTime;
                    }
                }
                catch (Exception exc)
                {
                    Log.Error("Error getting last login time", exc);
                }
                
                // The cookie value is URL-encoded; for example, %2B becomes + after decoding.
                var samlAuthToken = HttpUtility.UrlDecode(samlCookie.Value);
                Step.SetSaml(samlAuthToken, loginType, lastLoginTime);
            }
            catch (Exception exception)
            {
                Log.Error(exception);

                OnError();
            }
        }

        public void NavigationFailed()
        {
            OnError();
        }

        private void OnError()
        {
            Step.ShowError("Something went wrong");
        }
    }
}
