/*
 * Converts launch and search referrers, login results, identity provider types, login types,
 * WebSsoConnectionType values and toolbar window states into fixed text codes, with one
 * ToWireFormat extension per enum, each a single switch with no shared state. The referrer, login
 * type, connection type and window state methods return an empty string for any value they do not
 * list. The LoginResult and IdentityProviderType methods throw ArgumentOutOfRangeException
 * instead, so callers of those two must pass a listed value or handle the exception. The methods
 * are pure and can be called in any order.
 */
using System;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation.Authentication;

namespace BrariVan.Toolbar.DataAccess.Analytic
{
    public static class EnumConversionExtensions
    {
        /// <summary>
        /// Unlisted referrers become an empty string rather than an error, so a new enum value is
        /// reported blank until mapped here.
        /// </summary>
        public static string ToWireFormat(this LaunchReferrer referrer)
        {
            // Every case returns at once, so there is no fall-through, and no two referrers here
            // share a string, so each text maps back to exactly one referrer.
            switch (referrer)
            {
                case LaunchReferrer.MyApps:
                    return "MYAPPS";
                case LaunchReferrer.Favourites:
                    return "FAVOURITES";
                case LaunchReferrer.AutoLaunch:
                    return "AUTOLAUNCH";
                case LaunchReferrer.Intent:
                    return "INTENT";
                case LaunchReferrer.Search:
                    return "SEARCH";
                case LaunchReferrer.ShowInfo:
                    // Wire text uses upper-case snake case and need not follow the enum name, e.g.
                    // EmbeddedAppMarketInfo is "EMBEDDED_APPMARKET_APPINFO"; the receiver depends
                    // on these exact strings.
                    return "SHOW_INFO";
                case LaunchReferrer.UriHandler:
                    return "URI_HANDLER";
                case LaunchReferrer.Synapse:
                    return "SYNAPSE";
                case LaunchReferrer.Plexus:
                    return "PLEXUS";
                case LaunchReferrer.Repair:
                    return "REPAIR";
                case LaunchReferrer.Popup:
                    return "POPUP";
                case LaunchReferrer.SingleInstanceAppRelaunch:
                    return "SINGLE_INSTANCE_APP_RELAUNCH";
                case LaunchReferrer.RevertLayout:
                    return "REVERT_LAYOUT";
                case LaunchReferrer.RestoreLayout:
                    return "RESTORE_LAYOUT";
                case LaunchReferrer.ShareLayout:
                    return "SHARE_LAYOUT";
                case LaunchReferrer.ActivateSaved:
                    return "ACTIVATE_SAVED";
                // The embedded app market referrers all begin with EMBEDDED_APPMARKET.
                // EmbeddedAppBrowseApp also gets that prefix, although its enum name lacks
                // "Market".
                case LaunchReferrer.EmbeddedAppMarket:
                    return "EMBEDDED_APPMARKET";
                case LaunchReferrer.EmbeddedAppMarketInfo:
                    return "EMBEDDED_APPMARKET_APPINFO";
                case LaunchReferrer.EmbeddedAppBrowseApp:
                    return "EMBEDDED_APPMARKET_BROWSE_APP";
                case LaunchReferrer.EmbeddedAppMarketMyApps:
                    return "EMBEDDED_APPMARKET_MYAPPS";
                case LaunchReferrer.EmbeddedAppMarketFavourites:
                    return "EMBEDDED_APPMARKET_FAVOURITES";
                case LaunchReferrer.EmbeddedAppMarketRelated:
                    return "EMBEDDED_APPMARKET_RELATED";
                // JsApi splits into two words as JS_API, following the snake case of the other
                // texts.
                case LaunchReferrer.JsApi:
                    return "JS_API";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Only two search referrers are mapped: EmbeddedAppMarketOnline is shortened to
        /// EMBEDDED_AMO, and any other value gives an empty string rather than an exception.
        /// </summary>
        public static string ToWireFormat(this SearchReferrer referrer)
        {
            switch (referrer)
            {
                case SearchReferrer.Panel:
                    return "PANEL";
                case SearchReferrer.EmbeddedAppMarketOnline:
                    return "EMBEDDED_AMO";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Unlike the referrer mappings, an unmapped login result throws, so every new LoginResult
        /// needs a case here.
        /// </summary>
        public static string ToWireFormat(this LoginResult loginResult)
        {
            switch (loginResult)
            {
                case LoginResult.AccountLocked:
                    return "ACCOUNT_LOCKED";
                case LoginResult.Success:
                    return "SUCCESS";
                // A safe-mode login is reported apart from a plain SUCCESS, so the two can be
                // counted separately.
                case LoginResult.SafeModeSuccess:
                    return "SAFEMODE_SUCCESS";
                // The text puts the words in the reverse order of the enum name: PasswordExpired
                // becomes EXPIRED_PASSWORD.
                case LoginResult.PasswordExpired:
                    return "EXPIRED_PASSWORD";
                case LoginResult.InvalidPassword:
                    return "INVALID_PASSWORD";
                case LoginResult.AuthenticationFailure:
                    return "AUTHENTICATION_FAILURE";
                case LoginResult.ConnectivityFailure:
                    return "CONNECTIVITY_FAILURE";
                // MasAuthRequired is sent as "NO_PERMISSIONS".
                case LoginResult.MasAuthRequired:
                    return "NO_PERMISSIONS";
                case LoginResult.IncorrectAuthenticationType:
                    return "INCORRECT_AUTHENTICATION_TYPE";
                default:
                    // The interpolated text joins the parameter name and the value, e.g.
                    // "loginResult: 42" when an unlisted integer 42 has been cast to LoginResult.
                    throw new ArgumentOutOfRangeException($"{nameof(loginResult)}: {loginResult}");
            }
        }
        /// <summary>
        /// Throws on unmapped providers; both known values share spelling with the LoginType
        /// mapping, so WebSso and Webssso both send "WEBSSO".
        /// </summary>
        public static string ToWireFormat(this IdentityProviderType identityProviderType)
        {
            switch (identityProviderType)
            {
                case IdentityProviderType.WebSSO:
                    return "WEBSSO";
                case IdentityProviderType.CIDP:
                    return "CIDP";
                default:
                    // Unlike the LoginResult mapping, this passes the parameter name, the actual
                    // value and a null message as separate arguments.
                    throw new ArgumentOutOfRangeException(nameof(identityProviderType), identityProviderType, null);
            }
        }

        /// <summary>
        /// Types without a case (SecurId, BotIWA, WebSsoLess and the rest) are sent as an empty string.
        /// </summary>
        public static string ToWireFormat(this LoginType loginType)
        {
            switch (loginType)
            {
                case BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models.LoginType.Password:
                    // Password and IntegratedWindowsAuthentication are the cases whose text is not
                    // their own name in upper case. Password sends WEBSSO and the other sends the
                    // abbreviation IWA.
                    return "WEBSSO";
                case BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models.LoginType.Digipass:
                    return "DIGIPASS";
                case BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models.LoginType.NorteNo:
                    return "NORTENO";
                case BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models.LoginType.Smartcard:
                    return "SMARTCARD";
                case BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models.LoginType.IntegratedWindowsAuthentication:
                    return "IWA";
                case BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models.LoginType.AzureMFA:
                    return "AZURE_MFA";
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// Like the referrer mappings, an unlisted connection type gives an empty string, so an
        /// empty value cannot tell an unmapped type apart from any other unmapped one.
        /// </summary>
        public static string ToWireFormat(this BrariVan.Toolbar.Foundation.MISService.WebSsoConnectionType connectionType)
        {
            switch (connectionType)
            {
                case BrariVan.Toolbar.Foundation.MISService.WebSsoConnectionType.Tbws:
                    return "TBWS";
                case BrariVan.Toolbar.Foundation.MISService.WebSsoConnectionType.Direct:
                    return "DIRECT";
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// Lower-case hyphenated text, unlike the other mappings; Normal and other states send an
        /// empty string.
        /// </summary>
        public static string ToWireFormat(this ToolbarWindowState toolbarWindowState)
        {
            switch (toolbarWindowState)
            {
                // The texts are verbs rather than state names, so Maximized sends "maximize" and
                // Minimized sends "minimize".
                case ToolbarWindowState.Maximized:
                    return "maximize";
                case ToolbarWindowState.Minimized:
                    return "minimize";
                case ToolbarWindowState.MinimizedToTray:
                    return "minimize-to-sys-tray";
                default:
                    return string.Empty;
            }
        }

    }
}
