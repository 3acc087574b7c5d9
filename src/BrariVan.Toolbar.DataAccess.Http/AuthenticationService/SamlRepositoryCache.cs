/*
 * Holds SAML tokens in a concurrent set and hands them out with expired ones pruned first.
 * GetAllSamlTokens removes tokens whose ValidUntil is before the current UTC time, takes a
 * snapshot of the set and, when a session exists that was authenticated with SAML, parses the
 * session's assertion and appends it to the result. The session token is parsed again on each call
 * and is never stored in the set. Add inserts a token directly, with no expiry check.
 */
using System;
using System.Linq;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Security;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using Common.Logging;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService
{
    public class SamlRepositoryCache : ISamlRepositoryCache
    {
        private readonly IToolbarContext _toolbarContext;
        private readonly ISamlAssertionParser _samlAssertionParser;
        private readonly ConcurrentSet<SamlAssertionToken> _samlTokensCache = new ConcurrentSet<SamlAssertionToken>();

        public SamlRepositoryCache(IToolbarContext toolbarContext, ISamlAssertionParser samlAssertionParser)
        {
            _toolbarContext = toolbarContext;
            _samlAssertionParser = samlAssertionParser;
        }

        #region ISamlRepositoryCache implementation

        private static readonly ILog Log = LogManager.GetLogger<SamlRepositoryCache>();

        public SamlAssertionToken[] GetAllSamlTokens()
        {
            RemoveOutdatedSaml();

            Log.DebugFormat("Retrieving saml tokens");

            var cachedTokens = _samlTokensCache.ToArray();

            if (_toolbarContext.Session is null || !_toolbarContext.AuthenticatedWithSaml)
                return cachedTokens;
            
            // The session token does not go through RemoveOutdatedSaml, so it is returned even
            // after its ValidUntil has passed.
            var sessionToken = _samlAssertionParser.Parse(_toolbarContext.Session.SamlAssertion.ToPlainString());

            return cachedTokens.Concat(new[]{sessionToken}).ToArray();
            }

        public bool Add(SamlAssertionToken token)
        {
            Log.DebugFormat("Adding new saml token which is valid until {0}", token.ValidUntil);
            return _samlTokensCache.Add(token);
        }

        #endregion

        #region Implementation

        private void RemoveOutdatedSaml()
        {
            Log.DebugFormat("Removing outdated saml tokens");
            var currentTime = DateTime.UtcNow;
            // Looping over a ToArray snapshot lets Remove change the set without altering the
            // sequence being walked.
            foreach (var token in _samlTokensCache.ToArray())
            {
                // The comparison is strict, so a token ending exactly at the current time is kept.
                if (token.ValidUntil < currentTime)
                {
                    _samlTokensCache.Remove(token);
                }
            }
        }

        #endregion
    }
}
