/*
 * Builds the payload of a "user-proxy" event from the user's proxy settings and certificate. The
 * constructor always records the serialized proxy type, certificate issuer and thumbprint in Data,
 * then adds manual-proxy details only when the type is Manual. Serialize turns the enum into the
 * string sent in the payload.
 */
using System;
using System.Collections.Generic;
using BrariVan.Toolbar.DataAccess.Certificates;
using BrariVan.Toolbar.Foundation.Proxy;

namespace BrariVan.Toolbar.DataAccess.Http.MISService
{
    internal class UserProxyEvent : BaseMisEvent
    {
        public override string EventName
        {
            get { return "user-proxy"; }
        }

        public UserProxyEvent(ProxySettings proxySettings, ICertificateInfo certificate)
        {
            Data = new Dictionary<string, object>
            {
                {"proxyType", Serialize(proxySettings.Type)},
                {"certificateIssuer", certificate.Issuer},
                {"certificateThumbprint", certificate.Thumbprint}
            };

            // None and System payloads carry only the three base entries; host, port and
            // credential keys exist only for manual proxies.
            if (proxySettings.Type == ProxySettingsType.Manual)
            {
                ProxyDetails proxyDetails = proxySettings.Details;

                var address = proxyDetails.Address;
                // A manual proxy with no address leaves out proxyHost and proxyPort instead of
                // storing nulls.
                if (address != null)
                {
                    Data["proxyHost"] = address.Host;
                    Data["proxyPort"] = address.Port;
                }

                var credential = proxyDetails.Credential;
                if (credential == null)
                {
                    Data["useAuthentication"] = false;
                }
                else
                {
                    Data["useAuthentication"] = true;
                    Data["proxyUsername"] = credential.UserName;
                    Data["domain"] = credential.Domain;
                }
            }
        }

        private static string Serialize(ProxySettingsType proxySettingsType)
        {
            switch (proxySettingsType)
            {
                case ProxySettingsType.None:
                    return "NONE";
                case ProxySettingsType.System:
                    return "AUTODETECT";
                case ProxySettingsType.Manual:
                    return "MANUAL";
            }

            // Any value outside the three mapped cases, such as an integer cast to the enum, makes
            // the constructor throw.
            throw new ArgumentOutOfRangeException("proxySettingsType");
        }
    }
}
