/*
 * Groups the absolute addresses of the single sign-on account pages into one immutable object per
 * environment. The pages are password change, expired password change, security question setup,
 * security awareness, and an optional password reset. Static instances cover Prod, two UAT
 * variants and SIT. Only UatInt carries a reset address, so ResetUri is null for the rest.
 */
using System;

namespace BrariVan.Toolbar.Foundation.Configuration.Locations
{
    internal class WebSsoOperationsConfig : IWebSsoOperationsConfig
    {
        public static readonly WebSsoOperationsConfig Prod = new WebSsoOperationsConfig(
            "https://login.prod-sso.example/websso/sso_CustomUserPwdChange.sso",
            "https://login.prod-sso.example/websso/sso_ExpiredPwdChange.sso",
            "https://login.prod-sso.example/websso/sso_CustomForgotPwd.sso",
            "https://login.prod-sso.example/websso/sso_SecurityAwareness.sso");
        /// <summary>
        /// The fifth argument is the reset page, which sits on a different host from the other four
        /// pages of this instance.
        /// </summary>
        public static readonly WebSsoOperationsConfig UatInt = new WebSsoOperationsConfig(
            "https://login.uat-sso.example/websso/sso_CustomUserPwdChange.sso", 
            "https://login.uat-sso.example/websso/sso_ExpiredPwdChange.sso",
            "https://login.uat-sso.example/websso/sso_CustomForgotPwd.sso",
            "https://login.uat-sso.example/websso/sso_SecurityAwareness.sso",
            "https://login-internal.uat-sso.example/websso/sso_PasswordReset.sso");
        public static readonly WebSsoOperationsConfig UatExt = new WebSsoOperationsConfig(
            "https://login.uat-sso.example/websso/sso_CustomUserPwdChange.sso", 
            "https://login.uat-sso.example/websso/sso_ExpiredPwdChange.sso",
            "https://login.uat-sso.example/websso/sso_CustomForgotPwd.sso",
            "https://login.uat-sso.example/websso/sso_SecurityAwareness.sso");
        public static readonly WebSsoOperationsConfig Sit = new WebSsoOperationsConfig(
            "https://dev-login.sit-sso.example/websso/sso_CustomUserPwdChange.sso", 
            "https://dev-login.sit-sso.example/websso/sso_ExpiredPwdChange.sso",
            "https://dev-login.sit-sso.example/websso/sso_CustomForgotPwd.sso",
            "https://dev-login.sit-sso.example/websso/sso_SecurityAwareness.sso");

        /// <summary>
        /// Compile-time string constants, one per operation and environment, holding the same page
        /// addresses as the static instances above.
        /// </summary>
        private const string UatIntResetPassword = "https://login-internal.uat-sso.example/websso/sso_PasswordReset.sso";
        private const string ProdChangePassword = "https://login.prod-sso.example/websso/sso_CustomUserPwdChange.sso";
        private const string UatChangePassword = "https://login.uat-sso.example/websso/sso_CustomUserPwdChange.sso";
        private const string SitChangePassword = "https://dev-login.sit-sso.example/websso/sso_CustomUserPwdChange.sso";
        private const string ProdChangeExpiredPassword = "https://login.prod-sso.example/websso/sso_ExpiredPwdChange.sso";
        private const string UatChangeExpiredPassword = "https://login.uat-sso.example/websso/sso_ExpiredPwdChange.sso";
        private const string SitChangeExpiredPassword = "https://dev-login.sit-sso.example/websso/sso_ExpiredPwdChange.sso";
        private const string ProdSetSecurityQuestion = "https://login.prod-sso.example/websso/sso_CustomForgotPwd.sso";
        private const string UatSetSecurityQuestion = "https://login.uat-sso.example/websso/sso_CustomForgotPwd.sso";
        private const string SitSetSecurityQuestion = "https://dev-login.sit-sso.example/websso/sso_CustomForgotPwd.sso";
        private const string ProdSecurityAwareness = "https://login.prod-sso.example/websso/sso_SecurityAwareness.sso";
        private const string UatSecurityAwareness = "https://login.uat-sso.example/websso/sso_SecurityAwareness.sso";
        private const string SitSecurityAwareness = "https://dev-login.sit-sso.example/websso/sso_SecurityAwareness.sso";

        /// <summary>
        /// Parses each string as an absolute URI, so a relative or malformed address throws
        /// UriFormatException and a null for any of the first four throws ArgumentNullException.
        /// For the static instances, that happens during type initialization. A null resetUri stays
        /// null instead of being parsed.
        /// </summary>
        public WebSsoOperationsConfig(
            string changeUri, 
            string changeExpiredUri, 
            string setSecurityQuestionUri, 
            string securityAwarenessUri, 
            string resetUri = null)
            : this  (new Uri(changeUri, UriKind.Absolute),
                    new Uri(changeExpiredUri, UriKind.Absolute),
                    new Uri(setSecurityQuestionUri, UriKind.Absolute),
                    new Uri(securityAwarenessUri, UriKind.Absolute),
                    resetUri == null ? null : new Uri(resetUri, UriKind.Absolute))
        {
        }
        
        /// <summary>
        /// Stores the given URIs as they are, without any checks.
        /// </summary>
        public WebSsoOperationsConfig(Uri changeUri, Uri changeExpiredUri, Uri setSecurityQuestionUri, Uri securityAwarenessUri, Uri resetUri)
        {
            ChangeUri = changeUri;
            ChangeExpiredUri = changeExpiredUri;
            SetSecurityQuestionUri = setSecurityQuestionUri;
            SecurityAwarenessUri = securityAwarenessUri;
            ResetUri = resetUri;
        }

        /// <summary>
        /// Null unless a reset address was supplied, as with every static instance except UatInt.
        /// </summary>
        public Uri ResetUri { get; }
        public Uri ChangeUri { get; }
        public Uri ChangeExpiredUri { get; }
        public Uri SetSecurityQuestionUri { get; }
        public Uri SecurityAwarenessUri { get; }
    }
}
