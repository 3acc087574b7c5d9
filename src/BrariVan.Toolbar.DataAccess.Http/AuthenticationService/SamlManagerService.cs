/*
 * Keeps extra SAML assertions for the signed-in user and picks which assertion to hand to a web
 * application. AddSaml parses an incoming assertion and stores it in the repository cache only
 * when its login matches the session's user login, ignoring case. ResolveSaml reads every cached
 * token, which includes the session's own token when it was authenticated with SAML. It picks the
 * one that stays valid the longest once capped by the requested session timeout. When no timeout
 * is given, or no token is valid beyond now, it returns the session's assertion, and it throws
 * InvalidOperationException if there is no session.
 */
using System;
using System.Security;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Security;
using BrariVan.Toolbar.Foundation.ToolbarContext;

using Common.Logging;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService
{
    public class SamlManagerService : ISamlManagerService
    {
        private readonly IToolbarContext _toolbarContext;
        private readonly ISamlAssertionParser _samlAssertionParser;
        private readonly ISamlRepositoryCache _samlRepositoryCache;

        public SamlManagerService(IToolbarContext toolbarContext,
            ISamlAssertionParser samlAssertionParser,
            ISamlRepositoryCache samlRepositoryCache)
        {
            Argument.RequireNotNull(samlRepositoryCache, nameof(samlRepositoryCache));
            Argument.RequireNotNull(samlAssertionParser, nameof(samlAssertionParser));
            Argument.RequireNotNull(toolbarContext, nameof(toolbarContext));

            _toolbarContext = toolbarContext;
            _samlAssertionParser = samlAssertionParser;
            _samlRepositoryCache = samlRepositoryCache;
        }

        private static readonly ILog Log = LogManager.GetLogger<SamlManagerService>();

        /// <summary>
        /// Returns false without parsing when there is no session, and false when the parsed login
        /// differs; otherwise it returns whatever the cache's Add reports.
        /// </summary>
        public bool AddSaml(string saml)
        {
            if (_toolbarContext.Session is null)
            {
                Log.Warn("There are no active session to update");
                return false;
            }

            Log.DebugFormat("Parsing saml");
            var parsedSaml = _samlAssertionParser.Parse(saml);
            if (
                string.Compare(parsedSaml.LoginId, _toolbarContext.Session.UserLogin,
                    StringComparison.InvariantCultureIgnoreCase) == 0)
                return _samlRepositoryCache.Add(parsedSaml);

            Log.WarnFormat("User authenticated with different username. Was '{0}' and now '{1}'",
                _toolbarContext.Session.UserLogin, parsedSaml.LoginId);

            return false;
        }

        /// <summary>
        /// A null timeout skips the cache entirely; otherwise each token's end is taken as the
        /// earlier of ValidUntil and ValidFrom plus the timeout, and the latest such end wins.
        /// </summary>
        public SecureString ResolveSaml(TimeSpan? sessionTimeout)
        {
            if (sessionTimeout is null)
            {
                Log.InfoFormat("Selected default saml as session timeout is not specified.");
                if (_toolbarContext.Session is null) throw new InvalidOperationException("Toolbar is not authenticated");
                return _toolbarContext.Session.SamlAssertion;
            }

            Log.DebugFormat("Resolving saml: sessionTimeout={0}", sessionTimeout);

            var tokens = _samlRepositoryCache.GetAllSamlTokens();

            // Starting at the current UTC time means only tokens whose capped end is strictly
            // later than now can be chosen, so expired tokens and tokens ending exactly now are
            // skipped.
            var maxValidUntil = DateTime.UtcNow;
            SamlAssertionToken tokenWithMaxValidUntil = null;
            foreach (var token in tokens)
            {
                var validUntil = token.ValidUntil;
                try
                {
                    // Example: ValidFrom 10:00, ValidUntil 18:00, timeout 2h gives 12:00; with
                    // timeout 10h the sum 20:00 is later than 18:00, so 18:00 stays. If the sum
                    // overflows the DateTime range, the addition throws, the warning is logged and
                    // the uncapped ValidUntil is used.
                    if (validUntil > token.ValidFrom + sessionTimeout) validUntil = token.ValidFrom + sessionTimeout.Value;
                }
                catch (Exception ex)
                {
                    Log.WarnFormat("Cannot determine session timeout with the provided value '{0}'", ex, sessionTimeout);
                }

                // The comparison is strict, so on a tie the token met first in the array is kept.
                if (validUntil <= maxValidUntil) continue;

                maxValidUntil = validUntil;
                tokenWithMaxValidUntil = token;
            }

            if (tokenWithMaxValidUntil is null)
            {
                Log.InfoFormat("Selected default saml.");
                if (_toolbarContext.Session is null) throw new InvalidOperationException("Toolbar is not authenticated");
                return _toolbarContext.Session.SamlAssertion;
            }

            // The log shows the token's uncapped ValidUntil, even though selection used the capped
            // value.
            Log.InfoFormat("Selected saml with expiry date: '{0}'", tokenWithMaxValidUntil.ValidUntil);
            return tokenWithMaxValidUntil.OriginalSamlXml;
        }
    }
}
