/*
 * Holds the identity-service addresses for the password, security-device and security-awareness
 * pages, as four fixed, immutable sets: UAT and production, each in a plain form and a WebSso
 * device-management form. Callers never build their own instance and only read the ready-made
 * static fields. Every address string is parsed into a Uri once, when the type is first used. A
 * malformed constant would therefore fail at that point as a TypeInitializationException, not when
 * the property is read.
 */
using System;

namespace BrariVan.Toolbar.Foundation.Configuration.Locations
{
    internal class CidpOperationsConfig : ICidpOperationsConfig
    {
        /// <summary>
        /// Private so the static fields are the only instances; each argument goes through the Uri
        /// constructor, which throws on null or on text that is not a valid absolute URI.
        /// </summary>
        private CidpOperationsConfig(string securityAwarenessUrl, string resetPasswordUrl, string registerSecurityDeviceUrl, string resetNortenoUrl, string registerAdditionalNortenoUrl)
        {
            SecurityAwarenessUri = new Uri(securityAwarenessUrl);
            ResetPasswordUri = new Uri(resetPasswordUrl);
            RegisterSecurityDeviceUri = new Uri(registerSecurityDeviceUrl);
            ResetNortenoUri = new Uri(resetNortenoUrl);
            RegisterAdditionalNortenoUri = new Uri(registerAdditionalNortenoUrl);
        }

        /// <summary>
        /// Compile-time constants, so the static fields further down can use them regardless of
        /// declaration order.
        /// </summary>
        private const string _uatSecurityAwarenessUrl = "https://uat.identity.example/am/XUI/?realm=global&service=autobahn#/securityAwareness";
        private const string _uatResetPasswordUrl = "https://uat.identity.example/am/XUI/?realm=global&service=autobahn#/passwordReset";
        private const string _uatRegisterSecurityDeviceUrl = "https://uat.identity.example/ssp/register-device?service=autobahn&loginTheme=autobahn";
        private const string _uatResetNortenoUrl = "https://uat.identity.example/am/XUI/?realm=global&service=autobahn#/deviceRecovery";
        private const string _uatRegisterAdditionalNortenoUrl = "https://uat.identity.example/ssp/register-device?service=autobahn&loginTheme=autobahn&auth=norteno";
        private const string _prodSecurityAwarenessUrl = "https://identity-eu.example/am/XUI/?realm=global&service=autobahn#/securityAwareness";
        private const string _prodResetPasswordUrl = "https://identity-eu.example/am/XUI/?realm=global&service=autobahn#/passwordReset";
        private const string _prodRegisterSecurityDeviceUrl = "https://identity-eu.example/ssp/register-device?service=autobahn&loginTheme=autobahn";
        private const string _prodResetNortenoUrl = "https://identity-eu.example/am/XUI/?realm=global&service=autobahn#/deviceRecovery";
        private const string _prodRegisterAdditionalNortenoUrl = "https://identity-eu.example/ssp/register-device?service=autobahn&loginTheme=autobahn&auth=norteno";

        /// <summary>
        /// WebSso set for device management; it has no security-awareness entry, so the WebSso
        /// variants reuse the identity-service security-awareness constant of the same tier.
        /// </summary>
        private const string _uatResetPasswordUrl_WebSso = "https://login.sso.intranet.example/websso/sso_CustomForgotPwd.sso?requesting_slave=https%3A%2F%2Fintegration.ext.uat.toolbar-uk.intranet.example%2Fappmarket%2Fauth_res%3Freferrer%3D%252Fappmarket";
        private const string _uatRegisterSecurityDeviceUrl_WebSso = "https://login.sso.intranet.example/websso/sso_custom_sc_register_device.sso?requesting_slave=https%3A%2F%2Fintegration.ext.uat.toolbar-uk.intranet.example%2Fappmarket%2Fauth_res%3Freferrer%3D%252Fappmarket";
        private const string _uatResetNortenoUrl_WebSso = "https://login.sso.intranet.example/websso/sso_custom_pin_reset.sso?requesting_slave=https%3A%2F%2Fintegration.ext.uat.toolbar-uk.intranet.example%2Fappmarket%2Fauth_res%3Freferrer%3D%252Fappmarket";
        private const string _uatRegisterAdditionalNortenoUrl_WebSso = "https://login.sso.intranet.example/websso/sso_custom_sc_register_device.sso?requesting_slave=https%3A%2F%2Fintegration.ext.uat.toolbar-uk.intranet.example%2Fappmarket%2Fauth_res%3Freferrer%3D%252Fappmarket";

        private const string _prodResetPasswordUrl_WebSso = "https://login.sso.example/websso/sso_CustomForgotPwd.sso?requesting_slave=https%3A%2F%2Fwww.toolbar.example%2Fappmarket%2Fauth_res%3Freferrer%3D%252Fappmarket%252Fautobahn.jsp";
        private const string _prodRegisterSecurityDeviceUrl_WebSso = "https://login.sso.example/websso/sso_custom_sc_register_device.sso?requesting_slave=https%3A%2F%2Fwww.toolbar.example%2Fappmarket%2Fauth_res%3Freferrer%3D%252Fappmarket%252Fautobahn.jsp";
        private const string _prodResetNortenoUrl_WebSso = "https://login.sso.example/websso/sso_custom_pin_reset.sso?requesting_slave=https%3A%2F%2Fwww.toolbar.example%2Fappmarket%2Fauth_res%3Freferrer%3D%252Fappmarket%252Fautobahn.jsp";
        private const string _prodRegisterAdditionalNortenoUrl_WebSso = "https://login.sso.example/websso/sso_custom_sc_register_device.sso?requesting_slave=https%3A%2F%2Fwww.toolbar.example%2Fappmarket%2Fauth_res%3Freferrer%3D%252Fappmarket%252Fautobahn.jsp";

        /// <summary>
        /// Get-only and set once in the constructor, so a shared static instance cannot be altered
        /// by any caller.
        /// </summary>
        public Uri SecurityAwarenessUri { get; }
        public Uri ResetPasswordUri { get; }
        public Uri RegisterSecurityDeviceUri { get; }
        public Uri ResetNortenoUri { get; }
        public Uri RegisterAdditionalNortenoUri { get; }

        /// <summary>
        /// Plain sets: all five addresses come from the identity-service constants of one tier.
        /// </summary>
        public static readonly ICidpOperationsConfig Uat = new CidpOperationsConfig(_uatSecurityAwarenessUrl, _uatResetPasswordUrl, _uatRegisterSecurityDeviceUrl, _uatResetNortenoUrl, _uatRegisterAdditionalNortenoUrl);
        public static readonly ICidpOperationsConfig Prod = new CidpOperationsConfig(_prodSecurityAwarenessUrl, _prodResetPasswordUrl, _prodRegisterSecurityDeviceUrl, _prodResetNortenoUrl, _prodRegisterAdditionalNortenoUrl);

        /// <summary>
        /// Same security-awareness address as the plain set of the tier; the other four addresses
        /// are taken from the WebSso constants instead.
        /// </summary>
        public static readonly ICidpOperationsConfig Uat_WebSssoDeviceManagement = new CidpOperationsConfig(_uatSecurityAwarenessUrl, _uatResetPasswordUrl_WebSso, _uatRegisterSecurityDeviceUrl_WebSso, _uatResetNortenoUrl_WebSso, _uatRegisterAdditionalNortenoUrl_WebSso);
        public static readonly ICidpOperationsConfig Prod_WebSssoDeviceManagement = new CidpOperationsConfig(_prodSecurityAwarenessUrl, _prodResetPasswordUrl_WebSso, _prodRegisterSecurityDeviceUrl_WebSso, _prodResetNortenoUrl_WebSso, _prodRegisterAdditionalNortenoUrl_WebSso);
    }
}
