/*
 * Turns the JSON replies of WebSSO login requests into sessions or typed login errors. Both public
 * parsers first run ExtractResponseAndCheck, which takes ownership of the response, lets only 200
 * and 401 through, reads the body as AuthenticationResponseDto and throws unless the reply counts
 * as successful. A failed reply becomes a LoginException through ErrorMap, a
 * LoginRedirectException through RedirectMap, or an InvalidServerResponse error when its reason is
 * missing or unmapped. After the check the SAML is parsed and a full SAML is fetched on a
 * best-effort basis. Session.CreateNew then receives values from both the SAML and the DTO.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Authentication;
using BrariVan.Toolbar.Foundation.MISService;
using BrariVan.Toolbar.Foundation.Serialization;
using BrariVan.Toolbar.Foundation.Time;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService.Tbws
{
    internal class WebSsoResponseParser : IWebSsoResponseParser
    {
        private static readonly ILog Log = LogManager.GetLogger<WebSsoResponseParser>();

        /// <summary>
        /// Reasons that end the login with an error type. Several reasons can share one type:
        /// ILLEGAL_USER and AUTHENTICATION_FAILURE both become InvalidCredentials. A reason listed
        /// in neither map ends as InvalidServerResponse.
        /// </summary>
        private static readonly Dictionary<AuthenticationFailureReason, LoginErrorType> ErrorMap =
            new Dictionary<AuthenticationFailureReason, LoginErrorType>
            {
                { AuthenticationFailureReason.ACCOUNT_LOCKED, LoginErrorType.AccountLocked },
                { AuthenticationFailureReason.ILLEGAL_USER, LoginErrorType.InvalidCredentials },
                { AuthenticationFailureReason.AUTHENTICATION_FAILURE, LoginErrorType.InvalidCredentials },
                { AuthenticationFailureReason.INVALID_COOKIE, LoginErrorType.Unknown },
                { AuthenticationFailureReason.NEW_PIN_REJECTED, LoginErrorType.NewPinRejected },
                { AuthenticationFailureReason.PASSWORD_EXPIRED, LoginErrorType.PasswordExpired },
                { AuthenticationFailureReason.INCORRECT_AUTHENTICATION_TYPE, LoginErrorType.IncorrectAuthenticationType },
                { AuthenticationFailureReason.INACTIVE_NORTENO_LICENSE, LoginErrorType.InactiveNortenoLicense },
                { AuthenticationFailureReason.RETIRED_NORTENO_LICENSE, LoginErrorType.RetiredNortenoLicense },
                { AuthenticationFailureReason.NON_NORTENO_USER, LoginErrorType.NonNortenoUser }
            };

        /// <summary>
        /// Reasons that call for another login step rather than a failure. Each names the
        /// LoginLocation to go to, and the thrown redirect carries the reply's SecurIdState for
        /// that step. No reason appears in both maps, so looking in ErrorMap first never hides a
        /// redirect.
        /// </summary>
        private static readonly Dictionary<AuthenticationFailureReason, LoginLocation> RedirectMap =
            new Dictionary<AuthenticationFailureReason, LoginLocation>
            {
                { AuthenticationFailureReason.FINAL_LOGIN_REQUIRED, LoginLocation.Default },
                { AuthenticationFailureReason.NEW_PIN_REQUIRED, LoginLocation.NewPin },
                { AuthenticationFailureReason.NEXT_TOKEN_REQUIRED, LoginLocation.NextToken }
            };

        private readonly IJsonSerializer _jsonSerializer;
        private readonly ISamlAssertionParser _samlParser;
        private readonly IFullSamlProvider _fullSamlProvider;

        public WebSsoResponseParser(IJsonSerializer jsonSerializer,
            ISamlAssertionParser samlParser,
            IFullSamlProvider fullSamlProvider)
        {
            _jsonSerializer = jsonSerializer;
            _samlParser = samlParser;
            _fullSamlProvider = fullSamlProvider;
        }

        /// <summary>
        /// For WebSSO the full SAML is fetched separately and its failure only logs; for
        /// other providers the basic SAML doubles as the full one.
        /// </summary>
        public async Task<ISession> ParseBasicAuthenticationResponse(IGetResponse httpResponseMessage,
            LoginType loginType, IdentityProviderType identityProvider)
        {
            // Throws for a bad status or a failed reply and disposes the HTTP response, so from
            // here on only the DTO is used.
            var response = await ExtractResponseAndCheck(httpResponseMessage);

            var saml = _samlParser.Parse(response.Saml);

            Log.Debug($"Saml length {saml.OriginalSamlXml.Length}");

            // Stays null when no full SAML can be had, which leaves both fullSaml and the linked
            // secondary logins null in the session.
            SamlAssertionToken fullSaml = null;
            
            if (identityProvider == IdentityProviderType.WebSSO)
            {
                try
                {
                    var fullSamlResponse = await _fullSamlProvider.GetFullSamlBySaml(saml.OriginalSamlXml);

                    // A null result from the provider is not an error; it just means no full SAML
                    // is attached.
                    if (fullSamlResponse != null)
                    {
                        var fullSamlResponseDto = await ExtractResponseAndCheck(fullSamlResponse);

                        fullSaml = _samlParser.Parse(fullSamlResponseDto.Saml);
                        Log.Debug($"Full Saml length {fullSaml.OriginalSamlXml.Length}");
                    }
                }
                catch (Exception ex)
                {
                    // Any failure here, including a LoginException from checking the full-SAML
                    // reply, is logged and swallowed, so the login still succeeds on the basic
                    // SAML alone.
                    Log.Warn("Exception while request, extract and parse full saml response", ex);
                }
            }
            else
            {
                fullSaml = saml;
            }

            var userId = saml.LoginId;
            var expires = saml.ValidUntil;
            var passwordExpires = saml.PasswordExpiryDate;
            // Despite its name, this holds the raw SAML XML; it fills the same session slot that
            // the direct strategy passes as saml.
            var securePassword = saml.OriginalSamlXml;
            // Last login comes from the DTO's text field, not from the SAML as it does in the
            // direct strategy.
            var lastLoginTime = ExtractLastLoginTime(response.LastLogin);

            // Secondary logins are taken from the full SAML, so a WebSSO login whose full-SAML
            // fetch failed gets none, even if the basic SAML has some.
            return Session.CreateNew(
                identityProvider,
                securePassword,
                userId,
                loginType,
                response.RbasUser,
                response.DigipassMigration,
                response.SecurityQuestionsSet,
                WebSsoConnectionType.Unknown,
                expires,
                lastLoginTime,
                passwordExpires,
                fullSaml: fullSaml?.OriginalSamlXml,
                linkedSecondaryLogins: fullSaml?.SecondaryLogins
            );
        }

        /// <summary>
        /// Always builds a WebSSO session; the full SAML is looked up by CT token, not
        /// by SAML, and password expiry is not passed.
        /// </summary>
        public async Task<ISession> ParseCtTokenAuthenticationResponse(IGetResponse httpResponseMessage, string ctToken,
            LoginType loginType)
        {
            var response = await ExtractResponseAndCheck(httpResponseMessage);

            var saml = _samlParser.Parse(response.Saml);

            Log.Debug($"CtTokenAuthentication Saml length {saml.OriginalSamlXml.Length}");

            SamlAssertionToken fullSaml = null;

            try
            {
                // Uses the same best-effort pattern as the basic parser but is keyed by the CT
                // token; any failure leaves the session without full SAML.
                var fullSamlResponse = await _fullSamlProvider.GetFullSamlByCtToken(ctToken);

                if (fullSamlResponse != null)
                {
                    var fullSamlResponseDto = await ExtractResponseAndCheck(fullSamlResponse);

                    fullSaml = _samlParser.Parse(fullSamlResponseDto.Saml);

                    Log.Debug($"CtTokenAuthentication Full Saml length {fullSaml.OriginalSamlXml.Length}");
                }
            }
            catch (Exception ex)
            {
                Log.Warn("Exception while extract and parse full saml response", ex);
            }

            var userId = saml.LoginId;
            var expires = saml.ValidUntil;
            var securePassword = saml.OriginalSamlXml;
            var lastLoginTime = ExtractLastLoginTime(response.LastLogin);

            return Session.CreateNew(
                IdentityProviderType.WebSSO,
                securePassword,
                userId,
                loginType,
                response.RbasUser,
                response.DigipassMigration,
                response.SecurityQuestionsSet,
                WebSsoConnectionType.Unknown,
                expires,
                lastLoginTime,
                fullSaml: fullSaml?.OriginalSamlXml,                
                linkedSecondaryLogins: fullSaml?.SecondaryLogins
            );
        }

        /// <summary>
        /// Takes ownership of the response: the using block disposes it on every path, including
        /// the throws below, so callers must not read it afterwards. The status is checked before
        /// the body is read, so a body that comes with another status is never deserialized.
        /// </summary>
        private async Task<AuthenticationResponseDto> ExtractResponseAndCheck(IGetResponse httpResponseMessage)
        {
            using (httpResponseMessage)
            {
                CheckResponseStatus(httpResponseMessage);

                var response = await GetResponseDto(httpResponseMessage);

                CheckResponseSuccess(response);

                return response;
            }
        }

        private void CheckResponseStatus(IGetResponse postResponse)
        {
            switch (postResponse.StatusCode)
            {
                case HttpStatusCode.OK:
                // A 401 passes on because the body is read next; the failure reason inside it, not
                // the status, decides which error is raised.
                case HttpStatusCode.Unauthorized:
                    {
                        return;
                    }
                default:
                    {
                        throw new LoginException(
                            $"Invalid response code '{postResponse.StatusCode}' received from Web SSO.",
                            LoginErrorType.InvalidServerResponse
                        );
                    }
            }
        }

        private async Task<AuthenticationResponseDto> GetResponseDto(IGetResponse httpResponseMessage)
        {
            // The stream is disposed once deserialization completes.
            using (var responseStream = await httpResponseMessage.ReadContentAsStreamAsync().ConfigureAwait(false))
            {
                return await _jsonSerializer.DeserializeAsync<AuthenticationResponseDto>(responseStream);
            }
        }

        /// <summary>
        /// For example, a reply with Success false, an empty Saml and FailureReason
        /// NEW_PIN_REQUIRED is not in ErrorMap but is found in RedirectMap, so a
        /// LoginRedirectException with its SecurIdState and NewPin is thrown. A null DTO or a null
        /// reason skips both maps and ends in the InvalidServerResponse error.
        /// </summary>
        private void CheckResponseSuccess(AuthenticationResponseDto response)
        {
            if (!IsSuccessful(response))
            {
                var webSsoFailureReason = response?.FailureReason;

                if (webSsoFailureReason != null)
                {
                    if (ErrorMap.TryGetValue(webSsoFailureReason.Value, out LoginErrorType errorType))
                    {
                        throw new LoginException(
                            "Web SSO failure: " + webSsoFailureReason,
                            errorType
                        );
                    }

                    if (RedirectMap.TryGetValue(webSsoFailureReason.Value, out LoginLocation redirectLocation))
                    {
                        throw new LoginRedirectException(response.SecurIdState, redirectLocation);
                    }
                }

                Log.WarnFormat("Response failure reason '{0}' is unexpected", webSsoFailureReason);

                throw new LoginException("Unexpected WebSSO failure reason", LoginErrorType.InvalidServerResponse);
            }
        }

        /// <summary>
        /// A reply counts as successful if the Success flag is set or the Saml text is non-empty. A
        /// reply with Success false but a SAML present still passes, and its FailureReason is
        /// ignored.
        /// </summary>
        private static bool IsSuccessful(AuthenticationResponseDto response)
        {
            if (response == null) return false;

            if (response.Success) return true;
            if (!string.IsNullOrEmpty(response.Saml)) return true;

            return false;
        }

        /// <summary>
        /// The text is read as Unix time in milliseconds, so "1500" means 1500 ms after the epoch.
        /// Null, empty or non-numeric text gives null rather than an exception.
        /// </summary>
        private DateTime? ExtractLastLoginTime(string stringValue)
        {
            if (long.TryParse(stringValue, out var timeStamp))
            {
                return UnixTimeConverter.DateTimeFromUnixTimestampMillis(timeStamp);
            }

            return null;
        }
    }
}
