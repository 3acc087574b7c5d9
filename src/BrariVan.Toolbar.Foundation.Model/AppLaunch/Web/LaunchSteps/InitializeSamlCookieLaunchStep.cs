/*
 * Sets SAML session cookies in Chromium or WebView2 browser hosts before a web app launches.
 * Perform collects the cookie domains, gets the host from a lazily created cache, and for each
 * domain not yet tracked for that host subscribes to the SAML stream, so every new assertion is
 * written as a "websso-session" cookie. The per-host domain sets in _existingBrowserStreams are
 * shared across launches: a domain is added when its subscription starts and removed when the host
 * exits, so later launches reuse a live subscription. A launch waits only for the first cookie
 * write of the domains it newly subscribed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reactive.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.Foundation.Authentication;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Configuration.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Web;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.Foundation.Threading;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Synapse.Client.Provide;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web.LaunchSteps {
    [ManualRegistration]
    internal class InitializeSamlCookieLaunchStep: IInitializeSamlCookieLaunchStep, ILaunchStep {
        private static readonly ILog Log = LogManager.GetLogger<InitializeSamlCookieLaunchStep>();

        /// <summary>
        /// When this flag is on, cookies go to every known location with the same tier and
        /// internal/external kind as the current one; otherwise only to the current location's two
        /// server domains.
        /// </summary>
        private const string SetSamlCookieOnRegionalDomainsFlagKey = "toolbar.set_saml_cookie_on_regional_domains";

        /// <summary>
        /// Per browser host, the domains that have a live SAML subscription, compared
        /// case-insensitively. Host entries are added in GetBrowserHost and never removed here;
        /// only their domains are removed, on host exit.
        /// </summary>
        private readonly ConcurrentDictionary<IWebBrowserHost, ConcurrentSet<string>>
            _existingBrowserStreams = new ConcurrentDictionary<IWebBrowserHost, ConcurrentSet<string>>();

        private readonly Lazy<IWebBrowserHostCache> _webBrowserHostCacheLazy;
        private readonly ISamlServiceProvider _samlServiceProvider;
        private readonly Lazy<IWebAppSamlCookieDomainsFromPreferencesCache> _samlCookieDomainCacheLazy;
        private readonly IToolbarContext _toolbarContext;
        private readonly ISamlAssertionParser _samlAssertionParser;
        private readonly ILocationProvider _locationProvider;
        private readonly IPersonalFeatureFlagManager _personalFeatureFlagManager;
        /// <summary>
        /// Built on first use, so the location list is read at most once per instance.
        /// </summary>
        private readonly Lazy<IEnumerable<string>> _defaultDomainsLazy;

        public InitializeSamlCookieLaunchStep(Lazy<IWebBrowserHostCache> webBrowserHostCacheLazy, ISamlServiceProvider samlServiceProvider,
                Lazy<IWebAppSamlCookieDomainsFromPreferencesCache> samlCookieDomainCacheLazy, IToolbarContext toolbarContext,
                ISamlAssertionParser samlAssertionParser, ILocationProvider locationProvider,
                IPersonalFeatureFlagManager personalFeatureFlagManager) {
            _webBrowserHostCacheLazy = webBrowserHostCacheLazy;
            _samlServiceProvider = samlServiceProvider;
            _samlCookieDomainCacheLazy = samlCookieDomainCacheLazy;
            _toolbarContext = toolbarContext;
            _samlAssertionParser = samlAssertionParser;
            _locationProvider = locationProvider;
            _personalFeatureFlagManager = personalFeatureFlagManager;
            _defaultDomainsLazy = new Lazy<IEnumerable<string>>(GetDefaultDomains);
        }

        public async Task<StepResult> Perform(Applications.Contracts.ILaunchMessage launchMessage, IAppLaunchingState appLaunchingState, ISplashScreenProgressTracker progressTracker, CancellationToken cancellationToken) {
            // The cast assumes a web launch message; any other message type throws
            // InvalidCastException here.
            var webAppLaunchDetails = (IWebAppLaunchMessage) launchMessage;
            
            var samlCookieDomains = GetAppSamlCookieDomains(webAppLaunchDetails);
            var appKey = launchMessage.AppKey;
            // With no domains the step still succeeds and no browser host is requested.
            if (samlCookieDomains == null || samlCookieDomains.Count == 0) {
                Log.Info($"Application {appKey} has no specified domains for SAML cookies");
                return StepResult.Successful();    
            }
            Log.Info($"Application {appKey} has {samlCookieDomains.Count} specified domains for SAML cookies: {string.Join(", ", samlCookieDomains)}");
            

            BrowserEngineDescriptor domainEngineDescriptor = webAppLaunchDetails.WebAppDetails.BrowserTechnology.Engine;
            // Other engines are skipped with success, so cookies are set only for Chromium and
            // WebView2.
            if (domainEngineDescriptor.Type != BrowserEngineType.Chromium && domainEngineDescriptor.Type != BrowserEngineType.WebView2) {
                Log.Debug($"Skipping setting SAML cookies for {appKey} application because no-chromium host is used ({domainEngineDescriptor})");
                return StepResult.Successful();
            }

            var browserHost = await GetBrowserHost(webAppLaunchDetails, progressTracker, cancellationToken);
            
            // Domains are handled in parallel; the step completes once each newly subscribed
            // domain has had its first cookie written, or cancellation ends the wait.
            await Task.WhenAll(samlCookieDomains.Select(domain => SetSamlCookieAndSubscribeForUpdates(browserHost, domain, webAppLaunchDetails.Launchable.CidpSupported, cancellationToken)));
            

            return StepResult.Successful();
        }

        private async Task<IWebBrowserHost> GetBrowserHost(IWebAppLaunchMessage launchMessage, ISplashScreenProgressTracker progressTracker, CancellationToken cancellationToken) {
            var host = await _webBrowserHostCacheLazy.Value.GetHost(launchMessage.WebAppDetails.BrowserTechnology.Engine, progressTracker, cancellationToken);
            // Ensures the host has an entry before SetSamlCookieAndSubscribeForUpdates indexes the
            // dictionary, which would otherwise throw KeyNotFoundException.
            _existingBrowserStreams.GetOrAdd(host, _ => new ConcurrentSet<string>(StringComparer.OrdinalIgnoreCase));
            return host;
        }

        private async Task SetSamlCookieAndSubscribeForUpdates(IWebBrowserHost browserHost, string domain, bool cidpSupported,
                CancellationToken cancellationToken) {
            // Add returns false if the domain is already present, so "App.com" and "app.com" share
            // one subscription.
            var isNewDomain = _existingBrowserStreams[browserHost].Add(domain);
            if (isNewDomain) {
                Log.Info($"Creating subscription for saml cookie for domain {domain} for chromium host {browserHost.Engine}");

                // Takes the outcome of the first SetCookie task; later assertions from the stream
                // arrive after it has already completed.
                var initialSetupTaskCompletionSource = new TaskCompletionSource();
                var subscription = _samlServiceProvider.GetSamlStreaming(cidpSupported)
                    .Subscribe(session => {
                        // The value is the URL-encoded assertion; Secure and HttpOnly keep it to
                        // HTTPS requests and out of page scripts.
                        var sessionCookie = new Cookie("websso-session", ClearSamlValue(session.SamlAssertion)) {
                            Domain = domain,
                            Secure = true,
                            HttpOnly = true
                        };
                        browserHost.SetCookie(sessionCookie)
                            .ContinueWith(task => initialSetupTaskCompletionSource.TryCompleteFromCompletedTask(task), cancellationToken);
                    });

                // On host exit the subscription is disposed and the domain removed, so a later
                // launch on that host subscribes again; failures are logged with the domain and
                // engine.
                TaskHelper.IgnoreAwait(browserHost.Exited.ContinueWith(_ => {
                    Log.Info($"Disposing domain {domain} subscription for {browserHost.Engine} because host have been closed");
                    subscription.Dispose();
                    _existingBrowserStreams[browserHost].Remove(domain);
                }), Log, "Exception during attempt to dispose SAML cookie subscription for domain {0} and chromium host {1}", domain, browserHost.Engine);

                // Cancelling stops only this wait; the subscription stays active until the host
                // exits.
                await initialSetupTaskCompletionSource.Task.WithWaitCancellation(cancellationToken);
            }
            else {
                // Returns at once without waiting for a cookie write.
                Log.Info($"Saml subscription for domain={domain} is already exist for chromium host {browserHost.Engine}");
            }
        }
        
        /// <summary>
        /// Merges domains from the web app details, the preferences cache and either the regional
        /// defaults or the connected servers. Distinct compares exactly, e.g. details ["a.com"],
        /// preferences ["a.com","b.com"], connected ["tb.x","ap.x"] gives
        /// ["a.com","b.com","tb.x","ap.x"]; case variants are merged later by the per-host set.
        /// </summary>
        private List<string> GetAppSamlCookieDomains(IWebAppLaunchMessage launchMessage) {
            var appKey = launchMessage.AppKey;

            var samlDomainsFromPreference = _samlCookieDomainCacheLazy.Value.GetSamlDomains(appKey);
            Log.Info($"Got {samlDomainsFromPreference.Count} domains for SAML cookie from preference for {appKey} application: {string.Join(", ", samlDomainsFromPreference)}");
            
            var samlDomainsFromAma = launchMessage.WebApp.WebAppDetails.SamlCookieDomains;
            Log.Info($"Got {samlDomainsFromAma.Length} domains for SAML cookie from AMA for {appKey} application: {string.Join(", ", samlDomainsFromAma)}");

            if (_personalFeatureFlagManager.GetFlagValue(SetSamlCookieOnRegionalDomainsFlagKey, false)) {
                Log.Info($"Feature flag '{SetSamlCookieOnRegionalDomainsFlagKey}' is enabled, will set SAML cookie on all domains in {_toolbarContext.Location.Tier} {(_toolbarContext.Location.IsInternal ? "INT" : "EXT")}");
                return samlDomainsFromAma
                    .Concat(samlDomainsFromPreference)
                    .Concat(_defaultDomainsLazy.Value)
                    .Distinct()
                    .ToList();
            }


            Log.Info($"Feature flag '{SetSamlCookieOnRegionalDomainsFlagKey}' is disabled, will set SAML cookie only on connected domains");
            // Authority is the host plus the port when it is not the default, e.g. "tb.x:8443".
            var connectedDomains = new[] {
                _toolbarContext.Location.ToolbarServerUri.Authority,
                _toolbarContext.Location.AutopushAnalyticServerUri.Authority
            };

            return samlDomainsFromAma
                .Concat(samlDomainsFromPreference)
                .Concat(connectedDomains)
                .Distinct()
                .ToList();
        }
        
        /// <summary>
        /// Lists the current location's two server authorities first, then those of every known
        /// location with the same Tier and IsInternal; Distinct drops repeats, such as the current
        /// location appearing in the list again.
        /// </summary>
        private IEnumerable<string> GetDefaultDomains() {
            var currentTier = _toolbarContext.Location.Tier;
            var currentIsInternal = _toolbarContext.Location.IsInternal;
            var locations = _locationProvider.Locations
                .Where(location => location.Tier == currentTier && location.IsInternal == currentIsInternal)
                .ToList();
            
            var domains = new List<string> {
                _toolbarContext.Location.ToolbarServerUri.Authority,
                _toolbarContext.Location.AutopushAnalyticServerUri.Authority
            };

            foreach (var location in locations) {
                domains.Add(location.ToolbarServerUri.Authority);
                domains.Add(location.AutopushAnalyticServerUri.Authority);
            }
            
            // The Distinct is deferred but runs over a fixed list, so each enumeration of the
            // cached value yields the same domains.
            return domains.Distinct();
        }

        private string ClearSamlValue(string saml) {
            // Parses the assertion only to learn the issuer type that decides the cleanup.
            var idpType = _samlAssertionParser.Parse(saml).IssuerType;
            if (idpType == IdentityProviderType.RSA) {
                // Removes CRLF, lone CR, lone LF and tabs, e.g. "ab\r\ncd\te" becomes "abcde"; the
                // regex is built on every call.
                Regex regex = new Regex(@"\r\n?|\n|\t", RegexOptions.Compiled | RegexOptions.Multiline);
                //RSA SAML should not be NewLined
                saml = regex.Replace(saml, string.Empty);
            }
            // Every assertion, RSA or not, is URL-encoded so the cookie value holds no spaces or
            // separators; spaces become "+".
            return HttpUtility.UrlEncode(saml);
        }
    }
}
