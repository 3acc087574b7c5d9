/*
 * Turns the raw argument array into a LiteCommandLineArguments object by looking up "key=value"
 * entries by key name. Every lookup goes through ExtractKeyValuesFromCommandLineArgs, which
 * matches keys case-insensitively and splits values on commas. The single-value helpers accept a
 * key only when it yields exactly one distinct value, and the typed helpers parse that value or
 * fall back to a default. Arguments without a known key, such as the executable path, are ignored,
 * and absent keys leave their properties null, false or a stated default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation.Authentication;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Model.Lite;
using BrariVan.Toolbar.Foundation.Time;
using BrariVan.Toolbar.Lite.Model.Configuration;

namespace BrariVan.Toolbar.Lite.Services.StartupParametersProvider
{
    internal class LiteCommandLineParametersParser : ILiteCommandLineParametersParser
    {
        /// <summary>
        /// SamlKey is also compared inside ExtractKeyValuesFromCommandLineArgs to keep the SAML
        /// value unsplit.
        /// </summary>
        private const string SamlKey = "ngl.saml";
        private const string UseTransparentAuthenticationKey = "ngl.useTransparentAuthentication";
        private const string OverrideSamlDurationKey = "ngl.overrideSamlDuration";
        private const string OverrideSamlExpirationShiftKey = "ngl.overrideSamlExpirationShift";
        private const string PackageLocationKey = "ngl.packageLocation";
        private const string SynapseEndpointKey = "ngl.synapseEndpoint";

        public ILiteCommandLineArguments Parse(string[] args)
        {
            var result = new LiteCommandLineArguments();

            var inputParams = new List<string>(args);

            var samlValue = ResolveSingleValue(inputParams, SamlKey);
            var username = ResolveSingleValue(inputParams, "abprof.username");
            // Yields null when the key is absent or its value is not an IdentityProviderType name
            // or number; the same value feeds both the credentials and IdentityProvider.
            var identityProvider = ResolveEnum<IdentityProviderType>(inputParams, "toolbar.identityProvider");

            // An empty or whitespace-only SAML value leaves SamlCollection null instead of calling
            // the decoder.
            result.SamlCollection = String.IsNullOrWhiteSpace(samlValue) ? null : ToolbarLiteHelper.DecodeSamls(samlValue);
            result.UserCredentials = new CommandLineUserCredentials(username, identityProvider);
            result.IdentityProvider = identityProvider;
            result.AppKeys = ResolveAppKeys(inputParams);
            // With no ngl.appName the first app key is used, so "ngl.appKey=a,b" gives AppName
            // "a"; with no app keys AppName stays null.
            result.AppName = ResolveSingleValue(inputParams, "ngl.appName") ?? result.AppKeys.FirstOrDefault();
            result.PackageArguments = ResolveUnsplitSingleValue(inputParams, "ngl.appPackageArguments");
            // A bare "ngl.appPackageArguments=" yields no values, so ResolveUnsplitSingleValue gives
            // null; this check turns that case into an empty string to tell it apart from an
            // absent key.
            if (result.PackageArguments == null)
            {
                // The prefix test ignores case, matching the case-insensitive key lookup.
                bool isEmptyValuePassedIn = inputParams.Any(x => x.StartsWith("ngl.appPackageArguments=", StringComparison.InvariantCultureIgnoreCase));
                result.PackageArguments = isEmptyValuePassedIn ? string.Empty : null;
            }

            result.ProxySettings = ResolveProxy(inputParams);
            result.NgLiteLocation = ResolveSingleValue(inputParams, "ngl.location");
            result.NgLiteConnectedLocation = ResolveSingleValue(inputParams, "ngl.connectedLocation");
            result.PackageLocation = ResolveSingleValue(inputParams, PackageLocationKey);
            result.AppLocationName = ResolveSingleValue(inputParams, "ngl.appLocationName");
            result.AppLocationUrl = ResolveSingleValue(inputParams, "ngl.appLocationUrl");
            // This match is exact and case-sensitive, so "True" gives false, unlike the two flags
            // below.
            result.UseTransparentAuthentication = ResolveSingleValue(inputParams, UseTransparentAuthenticationKey) == "true";
            result.SynapseEndpoint = ResolveSingleValue(inputParams, SynapseEndpointKey);

            var wslValue = ResolveSingleValue(inputParams, "ngl.isWebSsoAvailable");
            var plvValue = ResolveSingleValue(inputParams, "ngl.isCidpAvailable");
            // Each flag is true only for a single value equal to "true" in any case; an absent
            // key, several different values or any other text give false.
            result.IsWebSsoAvailable = string.Equals(wslValue, "true", StringComparison.InvariantCultureIgnoreCase);
            result.IsCidpAvailable = string.Equals(plvValue, "true", StringComparison.InvariantCultureIgnoreCase);

            // The value is whole seconds, so "ngl.overrideSamlDuration=90" gives 1 minute 30
            // seconds; an absent or non-integer value leaves OverrideSamlDuration unset.
            var samlDurationInSeconds = ResolveInt32(inputParams, OverrideSamlDurationKey);
            if (samlDurationInSeconds.HasValue)
            {
                result.OverrideSamlDuration = TimeSpan.FromSeconds(samlDurationInSeconds.Value);
            }

            // The nullable variable is reused for the expiration shift, read the same way in
            // seconds.
            samlDurationInSeconds = ResolveInt32(inputParams, OverrideSamlExpirationShiftKey);
            if (samlDurationInSeconds.HasValue)
            {
                result.OverrideSamlExpirationShift = TimeSpan.FromSeconds(samlDurationInSeconds.Value);
            }

            // Enum.TryParse is case-sensitive and also accepts numeric strings such as "1";
            // ResolveEnum below behaves the same.
            var loginTypeValue= ResolveSingleValue(inputParams, "ngl.loginType");
            // Missing or unparsable login type defaults to Password (value 0), while the parent login
            // type below stays null.
            result.LoginType = Enum.TryParse<LoginType>(loginTypeValue, out var loginType)
                ? loginType
                : LoginType.Password;

            var parentLoginTypeValue = ResolveSingleValue(inputParams, "ngl.parentLoginType");
            result.ParentLoginType = Enum.TryParse<LoginType>(parentLoginTypeValue, out var parentLoginType)
                ? parentLoginType
                : (LoginType?)null;

            // Looks the key up in args directly; the value is Unix time in seconds, converted and
            // shifted to local time, and a missing or non-numeric value leaves LastLoginDateTime
            // null.
            result.LastLoginDateTime = long.TryParse(ResolveSingleValue(args, "ngl.lastLoginTime"), out var unixTimeSeconds)
                ? (DateTimeOffset?)UnixTimeConverter.DateTimeFromUnixTimestampSeconds(unixTimeSeconds).ToLocalTime()
                : null;

            // A missing or non-integer value leaves UserNumber null.
            result.UserNumber = int.TryParse(ResolveSingleValue(inputParams, "ngl.userNumber"), out var userNumber)
                ? userNumber
                : (int?)null;

            // Both pipe handles are kept as raw strings; nothing here parses them.
            result.PipeInHandle = ResolveSingleValue(inputParams, "ngl.pipeInHandle");
            result.PipeOutHandle = ResolveSingleValue(inputParams, "ngl.pipeOutHandle");

            return result;
        }

        /// <summary>
        /// Each proxy field treats a literal "null", in any case, as absent, so
        /// "toolbar.proxy.address=null" gives a null ProxyAddress.
        /// </summary>
        private static ICommandLineProxySettings ResolveProxy(IList<string> commandLineArgs)
        {
            return new CommandLineProxySettings
            {
                ProxyAddress = ResolveSingleValue(commandLineArgs, "toolbar.proxy.address", "null"),
                ProxyUserName = ResolveSingleValue(commandLineArgs, "toolbar.proxy.credential.username", "null"),
                ProxyPassword = ResolveSingleValue(commandLineArgs, "toolbar.proxy.credential.password", "null"),
                Domain = ResolveSingleValue(commandLineArgs, "toolbar.proxy.credential.domain", "null"),
                ProxyType = ResolveSingleValue(commandLineArgs, "toolbar.proxy.type", "null"),
            };
        }

        /// <summary>
        /// Unlike the single-value helpers, all distinct comma-separated values from every
        /// ngl.appKey entry are kept; with no such entry the array is empty.
        /// </summary>
        private static string[] ResolveAppKeys(IEnumerable<string> commandLineArgs)
        {
            return ExtractKeyValuesFromCommandLineArgs(commandLineArgs, "ngl.appKey").ToArray();
        }

        /// <summary>
        /// Returns null when the key is absent or yields several distinct values, so
        /// "ngl.location=a,b" gives null while "ngl.location=a,a" gives "a"; values equal to
        /// nullIdentifier are dropped before the count.
        /// </summary>
        private static string ResolveSingleValue(IEnumerable<string> commandLineArgs, string keyName, string nullIdentifier = null)
        {
            var values = ExtractKeyValuesFromCommandLineArgs(commandLineArgs, keyName, nullIdentifier);

            return (values != null && values.Count == 1)
                ? values[0]
                : null;
        }

        private static string ResolveUnsplitSingleValue(IEnumerable<string> commandLineArgs, string keyName)
        {
            // Same as ResolveSingleValue, but the value is kept whole rather than split on commas.
            var values = commandLineArgs.Where(arg => arg.ToLower().StartsWith((keyName.ToLower() + "=")))
                                        .Select(arg => arg.Substring(keyName.Length + 1).Trim('"'))
                                        .Where(value => value.Length > 0)
                                        .Select(x => x.Trim())
                                        .Distinct()
                                        .ToList();

            // Several distinct non-empty entries give null, as does a value that is empty after
            // quote trimming; a value of only spaces passes the length check and comes back as an
            // empty string.
            return values.Count == 1 ? values[0] : null;
        }

        /// <summary>
        /// A missing key, several values, or text that int.TryParse rejects all give defaultValue,
        /// which is null unless a caller passes one.
        /// </summary>
        private static int? ResolveInt32(IEnumerable<string> commandLineArgs, string keyName, int? defaultValue = null, string nullIdentifier = null)
        {
            return int.TryParse(ResolveSingleValue(commandLineArgs, keyName, nullIdentifier), out var result)
                ? result
                : defaultValue;
        }

        /// <summary>
        /// Same pattern for any enum type T, returning defaultValue when no single value parses.
        /// </summary>
        private static T? ResolveEnum<T>(IEnumerable<string> commandLineArgs, string keyName, T? defaultValue = null, string nullIdentifier = null) where T : struct
        {
            return Enum.TryParse<T>(ResolveSingleValue(commandLineArgs, keyName, nullIdentifier), out var result)
                ? result
                : defaultValue;
        }

        private static IList<string> ExtractKeyValuesFromCommandLineArgs(IEnumerable<string> commandLineArgs, string keyName, string nullIdentifier = null)
        {
            // The value after "key=" has quotes trimmed, is split on commas with empty pieces
            // dropped (the SAML, whose JSON holds commas, is read whole), trimmed, and then
            // de-duplicated; so "ngl.appKey=a, b,a" gives ["a","b"].
            var results = commandLineArgs.Where(arg => arg.ToLower().StartsWith((keyName.ToLower() + "=")))
                                            .Select(arg => new { Arg = arg, Value = arg.Substring(keyName.Length + 1).Trim('"') })
                                            .SelectMany(e => keyName == SamlKey ? new[] { e.Value } : e.Value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries), (e, parameterValue) => new { e.Arg, ParameterValue = parameterValue })
                                            .Where(e => nullIdentifier == null || e.ParameterValue.ToLower() != nullIdentifier.ToLower())
                                            .Select(e => e.ParameterValue.Trim())
                                            .Distinct();

            // The nullIdentifier comparison ignores case and runs on each comma piece before it is
            // trimmed; ToList materialises the sequence so callers can read Count and index it.
            return results.ToList();
        }
    }
}
