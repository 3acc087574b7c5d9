/*
 * Gives a session the SAML assertion it lacks by exchanging the one it has: a CIDP session gets a
 * WebSSO assertion, and any other identity provider gets a CIDP one. Complement wraps this work
 * and catches every exception, so the caller always gets a session back. It switches the toolbar's
 * safe mode on after a failure and off after a later success. Each direction first reads personal
 * feature flags that can turn off the exchange or the fallback, then calls the exchange service.
 * FallbackIfNeeded then returns the source assertion instead when the result is missing, has fewer
 * factors or is for another login, publishing a failure event for each problem.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Security;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.DataAccess.Http.AuthenticationService;
using BrariVan.Toolbar.Foundation.Authentication;
using BrariVan.Toolbar.Foundation.Security;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.Foundation.Model.Authentication
{
    public class SamlComplementer : ISamlComplementer
    {
        /// <summary>
        /// Name and context strings for the feature-failure analytics events; each event's object
        /// is empty, CIDP or WebSSO depending on where it failed.
        /// </summary>
        private const string AnalyticsGetComplementarySaml = "Get complementary SAML";
        private const string AnalyticsContextError = "Error";
        private const string AnalyticsContextNoSaml = "SAML was null";
        private const string AnalyticsContextWrongUsername = "WrongUsername";
        private const string AnalyticsContextWrongAuthenticationType = "WrongAuthenticationType";
        /// <summary>
        /// Personal flags read with a default of false: the first makes either direction return its
        /// source assertion unchanged, the second stops the source from replacing a bad or failed
        /// result.
        /// </summary>
        private const string DisableSamlExchangeFlagKey = "toolbar.disable_saml_exchange";
        private const string DisableSamlFallbackFlagKey = "toolbar.disable_saml_fallback";
        private const string CidpSamlName = "CIDP";
        private const string WebSsoSamlName = "WebSSO";

        private static readonly ILog Log = LogManager.GetLogger<SamlComplementer>();
        private readonly ISamlExchangeService _samlExchangeService;
        private readonly IPersonalFeatureFlagManager _personalFeatureFlagManager;
        private readonly IToolbarContext _toolbarContext;
        private readonly IToolbarContextWriter _toolbarContextWriter;
        private readonly IAutopushAnalyticServiceClient _autopushAnalyticServiceClient;
        private readonly ISamlAssertionParser _samlAssertionParser;
        /// <summary>
        /// Set when this instance turned safe mode on, so a later success turns it off only if this
        /// instance did so and the context still reports it on.
        /// </summary>
        private bool _safeModeNotified;

        public SamlComplementer(
            ISamlExchangeService samlExchangeService,
            IPersonalFeatureFlagManager personalFeatureFlagManager,
            IToolbarContext toolbarContext,
            IToolbarContextWriter toolbarContextWriter,
            IAutopushAnalyticServiceClient autopushAnalyticServiceClient,
            ISamlAssertionParser samlAssertionParser)
        {
            _samlExchangeService = samlExchangeService;
            _personalFeatureFlagManager = personalFeatureFlagManager;
            _toolbarContextWriter = toolbarContextWriter;
            _autopushAnalyticServiceClient = autopushAnalyticServiceClient;
            _samlAssertionParser = samlAssertionParser;
            _toolbarContext = toolbarContext;
        }

        /// <summary>
        /// On success returns the complemented session; on any exception, cancellation included,
        /// the assignment never happens and the session is returned exactly as passed in.
        /// </summary>
        public async Task<ISession> Complement(ISession session, CancellationToken cancellationToken)
        {
            try
            {
                session = await ComplementInternal(session, cancellationToken);

                // Reset safe mode, if was turned on
                if (_safeModeNotified && _toolbarContext.IsToolbarSafeModeOn)
                {
                    _toolbarContextWriter.NotifyToolbarSafeModeOff();
                    _safeModeNotified = false;
                }
            }
            catch (Exception ex)
            {
                // Send safe mode event so that Toolbar can show banner to notify users to manually retry
                Log.Error("Failed to exchange SAML", ex);
                // Set before notifying so the next successful call knows to switch safe mode off;
                // every failure notifies again, even while safe mode is already on.
                _safeModeNotified = true;
                _toolbarContextWriter.NotifyToolbarSafeModeOn();
                _autopushAnalyticServiceClient.EnqueueEventPublish(
                    FeatureFailureEvent.Create(
                        FeatureCategories.Authentication,
                        AnalyticsGetComplementarySaml,
                        @object: string.Empty,
                        AnalyticsContextError));
            }

            return session;
        }

        /// <summary>
        /// Exchanges only when exactly one of the two assertions is present; with both or neither
        /// the session is returned unchanged and no service is called.
        /// </summary>
        private async Task<ISession> ComplementInternal(ISession session, CancellationToken cancellationToken)
        {
            if (session.WebSsoSamlAssertion != null && session.CidpSamlAssertion != null)
            {
                Log.Info("Current session already has both SAMLs. Skipping SAML complementation.");
                return session;
            }

            if (session.WebSsoSamlAssertion == null && session.CidpSamlAssertion == null)
            {
                Log.Warn("Current session doesn't have any SAML. Cannot complement SAML.");
                return session;
            }

            // The direction is chosen by IdentityProvider, not by which assertion is null: CIDP
            // sessions supply their CIDP assertion, every other provider supplies its WebSSO one.
            if (session.IdentityProvider == IdentityProviderType.CIDP)
            {
                var complementedWebSsoSaml = await GetWebSsoSaml(cancellationToken, session.CidpSamlAssertion);
                // The added assertion may be a copy of the source rather than a new one, when the
                // exchange is turned off or a fallback occurred.
                session = BrariVan.Toolbar.DataAccess.Http.AuthenticationService.Session.CreateComplemented(session, complementedWebSsoSaml);
            }
            else
            {
                var complementedCidpSaml = await GetCidpSaml(cancellationToken, session.WebSsoSamlAssertion);

                session = BrariVan.Toolbar.DataAccess.Http.AuthenticationService.Session.CreateComplemented(session, complementedCidpSaml);
            }

            return session;
        }

        /// <summary>
        /// disableFallback starts false and is only read after the exchange flag, so an exception
        /// while reading either flag still returns the WebSSO assertion. Once read as true, a
        /// failed exchange is rethrown and reaches Complement's catch, which turns safe mode on.
        /// </summary>
        private async Task<SecureString> GetCidpSaml(CancellationToken cancellationToken, SecureString webSsoSaml)
        {
            Log.Info("Attempting to get CIDP SAML by WebSSO SAML");
            bool disableFallback = false;
            try
            {
                bool disableSamlExchange = await _personalFeatureFlagManager.GetFlagValueAsync(DisableSamlExchangeFlagKey, false);
                if (disableSamlExchange)
                {
                    Log.Info($"SAML exchange is disabled by feature flag '{DisableSamlExchangeFlagKey}'. Using WebSSO SAML instead of CIDP SAML.");
                    return webSsoSaml;
                }

                // Read here so the catch block can honour it; FallbackIfNeeded reads the same flag
                // again for results that arrive without an exception.
                disableFallback = await _personalFeatureFlagManager.GetFlagValueAsync(DisableSamlFallbackFlagKey, false);

                var cidpSaml = await _samlExchangeService.GetCidpSaml(webSsoSaml, cancellationToken);
                cidpSaml = await FallbackIfNeeded(cidpSaml, webSsoSaml, CidpSamlName, WebSsoSamlName);
                return cidpSaml;
            }
            catch (Exception ex)
            {
                Log.Error("Error getting CIDP SAML by WebSSO SAML. Will fallback to WebSSO SAML.", ex);
                _autopushAnalyticServiceClient.EnqueueEventPublish(
                    FeatureFailureEvent.Create(
                        FeatureCategories.Authentication,
                        AnalyticsGetComplementarySaml,
                        @object: CidpSamlName,
                        AnalyticsContextError));

                if (disableFallback)
                {
                    Log.Info($"SAML fallback is disabled by feature flag '{DisableSamlFallbackFlagKey}'. Will let it fail.");
                    throw;
                }

                return webSsoSaml;
            }
        }

        /// <summary>
        /// Same steps as GetCidpSaml in the other direction, except that its catch has no
        /// fallback-flag check: any exception returns the CIDP assertion, so this direction never
        /// rethrows.
        /// </summary>
        private async Task<SecureString> GetWebSsoSaml(CancellationToken cancellationToken, SecureString cidpSaml)
        {
            Log.Info("Attempting to get WebSSO SAML by CIDP SAML");
            try
            {
                bool disableSamlExchange = await _personalFeatureFlagManager.GetFlagValueAsync(DisableSamlExchangeFlagKey, false);
                if (disableSamlExchange)
                {
                    Log.Info($"SAML exchange is disabled by feature flag '{DisableSamlExchangeFlagKey}'. Using CIDP SAML instead of WebSSO SAML.");
                    return cidpSaml;
                }

                var webSsoSaml = await _samlExchangeService.GetWebSsoSaml(cidpSaml, cancellationToken);
                webSsoSaml = await FallbackIfNeeded(webSsoSaml, cidpSaml, WebSsoSamlName, CidpSamlName);
                return webSsoSaml;
            }
            catch (Exception ex)
            {
                Log.Error("Error getting WebSSO SAML by CIDP SAML. Will fallback to CIDP SAML.", ex);
                _autopushAnalyticServiceClient.EnqueueEventPublish(
                    FeatureFailureEvent.Create(
                        FeatureCategories.Authentication,
                        AnalyticsGetComplementarySaml,
                        @object: WebSsoSamlName,
                        AnalyticsContextError));

                return cidpSaml;
            }
        }

        /// <summary>
        /// With the fallback flag on, the received assertion is returned as is, even when null.
        /// Otherwise a null result yields the source, and a non-null result is parsed and compared
        /// with the parsed source. For example, if Factors() gives 1 for the received assertion and
        /// 2 for the source, the source is returned even when the LoginIds match, while an equal or
        /// higher count passes this check.
        /// </summary>
        private async Task<SecureString> FallbackIfNeeded(SecureString receivedSamlStr, SecureString sourceSamlStr, string receivedSamlName, string sourceSamlName)
        {
            var disableFallback = await _personalFeatureFlagManager.GetFlagValueAsync(DisableSamlFallbackFlagKey, false);
            if (disableFallback)
            {
                Log.Info($"SAML fallback is disabled by feature flag '{DisableSamlFallbackFlagKey}'. Will use {receivedSamlName} SAML as is.");
                return receivedSamlStr;
            }

            if (receivedSamlStr == null)
            {
                Log.Warn($"Could not obtain {receivedSamlName} SAML.Will use {sourceSamlName} instead.");
                _autopushAnalyticServiceClient.EnqueueEventPublish(
                    FeatureFailureEvent.Create(
                        FeatureCategories.Authentication,
                        AnalyticsGetComplementarySaml,
                        @object: receivedSamlName,
                        AnalyticsContextNoSaml));

                return sourceSamlStr;
            }

            // Parsing works on the ToPlainString text of both assertions; any exception thrown
            // here is caught by the calling Get method, which handles it like a failed exchange.
            var receivedSamlAssertion = _samlAssertionParser.Parse(receivedSamlStr.ToPlainString());
            var sourceSamlAssertion = _samlAssertionParser.Parse(sourceSamlStr.ToPlainString());

            bool fallback = false;

            if (receivedSamlAssertion.AuthenticationType.Factors() < sourceSamlAssertion.AuthenticationType.Factors())
            {
                Log.Warn($"{receivedSamlName} SAML has incorrect authentication type: {receivedSamlAssertion.AuthenticationType} instead of {sourceSamlAssertion.AuthenticationType}. " +
                    $"Will use {sourceSamlName} instead.");
                _autopushAnalyticServiceClient.EnqueueEventPublish(
                    FeatureFailureEvent.Create(
                        FeatureCategories.Authentication,
                        AnalyticsGetComplementarySaml,
                        @object: receivedSamlName,
                        AnalyticsContextWrongAuthenticationType));
                fallback = true;
            }

            // Checked even after a factor mismatch, so both problems publish their own event
            // before the single return of the source below.
            if (receivedSamlAssertion.LoginId != sourceSamlAssertion.LoginId)
            {
                Log.Warn($"{receivedSamlName} SAML has incorrect username: {receivedSamlAssertion.LoginId} instead of {sourceSamlAssertion.LoginId}. " +
                    $"Will use {sourceSamlName} instead.");
                _autopushAnalyticServiceClient.EnqueueEventPublish(
                    FeatureFailureEvent.Create(
                        FeatureCategories.Authentication,
                        AnalyticsGetComplementarySaml,
                        @object: receivedSamlName,
                        AnalyticsContextWrongUsername));
                fallback = true;
            }

            if (fallback)
            {
                return sourceSamlStr;
            }

            Log.Info($"{receivedSamlName} SAML has correct authentication type and username. Will use it.");
            return receivedSamlStr;
        }
    }
}
