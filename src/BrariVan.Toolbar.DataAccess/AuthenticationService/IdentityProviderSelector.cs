/*
 * Decides which identity provider the toolbar should use, and caches the answer until the session
 * is invalidated. The first GetIdentityProvider call computes it in priority order: the
 * command-line argument, then the provider the service client assigns to the last user name saved
 * in toolbar settings, then a feature flag, then WebSSO. A one-slot semaphore serialises lookups
 * and the session-invalidated handler, so the cached value and its state flag change together. A
 * failed lookup leaves the state empty, so the next call retries.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Authentication;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Settings;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UserSettings;
using JetBrains.Annotations;
using Common.Logging;

namespace BrariVan.Toolbar.DataAccess.AuthenticationService
{
    [UsedImplicitly]
    public class IdentityProviderSelector : IIdentityProviderSelector
    {
        private static readonly ILog Log = LogManager.GetLogger<IdentityProviderSelector>();
        private const IdentityProviderType FallbackIdentityProvider = IdentityProviderType.WebSSO;

        private readonly ICommandLineArguments _commandLineArguments;
        private readonly IToolbarContext _toolbarContext;
        private readonly ISettingsProvider _settingsProvider;
        private readonly IPublicFeatureFlagManager _publicFeatureFlagManager;
        private readonly IIdentityProviderServiceClient _identityProviderServiceClient;
        /// <summary>
        /// An initial and maximum count of one makes this a mutex that, unlike lock, can be held
        /// across awaits.
        /// </summary>
        private readonly SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1, 1);

        private IdentityProviderType? _cachedIdentityProviderType;
        /// <summary>
        /// NoValue means the next GetIdentityProvider call must recompute; ValueAvailable means
        /// _cachedIdentityProviderType holds the answer.
        /// </summary>
        private State _state = State.NoValue;

        public IdentityProviderSelector(
            ICommandLineArguments commandLineArguments,
            IToolbarContext toolbarContext,
            ISettingsProvider settingsProvider,
            IPublicFeatureFlagManager publicFeatureFlagManager,
            IIdentityProviderServiceClient identityProviderServiceClient)
        {
            _commandLineArguments = commandLineArguments;
            _toolbarContext = toolbarContext;
            _settingsProvider = settingsProvider;
            _publicFeatureFlagManager = publicFeatureFlagManager;
            _identityProviderServiceClient = identityProviderServiceClient;

            // Subscribing here ties the cache's lifetime to the session: each invalidation clears
            // the cached choice.
            _toolbarContext.SessionInvalidated += ToolbarContextOnSessionInvalidated;
        }

        public async Task<IdentityProviderType> GetIdentityProvider()
        {
            await _semaphoreSlim.WaitAsync();
            try
            {
                // Only the first caller after construction or invalidation does the work;
                // concurrent callers wait on the semaphore and then find the value ready.
                if (_state == State.NoValue)
                {
                    await UpdateIdentityProvider();
                }

                // Reached only when the state is ValueAvailable, because a failed update rethrows.
                // The invalidation handler cannot clear the value in between, since it needs the
                // same semaphore.
                return _cachedIdentityProviderType.Value;
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }

        private async Task UpdateIdentityProvider()
        {
            try
            {
                var identityProvider = await DetermineIdentityProvider();
                _cachedIdentityProviderType = identityProvider;
                _state = State.ValueAvailable;
            }
            catch (Exception ex)
            {
                // Resetting the state here makes a later call retry instead of reading an empty
                // cache; the finally in GetIdentityProvider still releases the semaphore.
                _state = State.NoValue;
                Log.Error("Error updating identity provider selection", ex);
                throw;
            }
        }

        private async Task<IdentityProviderType> DetermineIdentityProvider()
        {
            var providerFromCommandLine = _commandLineArguments.IdentityProvider;
            if (providerFromCommandLine != null)
            {
                Log.Info($"Identity provider specified by startup parameter: /IdentityProvider={_commandLineArguments.IdentityProvider}");
                return providerFromCommandLine.Value;
            }

            var lastToolbarLoginName = await GetLastToolbarLoginName();
            var assignedIdentityProviderType =
                await _identityProviderServiceClient.GetAssignedIdentityProvider(lastToolbarLoginName);

            if (assignedIdentityProviderType != null)
            {
                Log.Info($"Identity provider assigned by TBWS: {assignedIdentityProviderType}");
                return assignedIdentityProviderType.Value;
            }

            var defaultIdentityProvider = GetDefaultIdentityProvider();
            if (defaultIdentityProvider != null)
            {
                Log.Info($"Identity provider not assigned by TBWS. Fallback to {defaultIdentityProvider}");
                return defaultIdentityProvider.Value;
            }

            // This branch runs only when reading the flag threw, since GetDefaultIdentityProvider
            // returns null in no other case.
            Log.Info($"Identity provider not assigned by TBWS. Failed to read FF 'toolbar.default_to_cidp'. Fallback to {IdentityProviderType.WebSSO}");
            return IdentityProviderType.WebSSO;
        }

        private IdentityProviderType? GetDefaultIdentityProvider()
        {
            try
            {
                var defaultToCidp = _publicFeatureFlagManager.GetFlagValue("toolbar.default_to_cidp", false);
                // True selects CIDP and false selects WebSSO; an exception becomes null, so the
                // caller can log the failed flag read separately.
                return defaultToCidp ? IdentityProviderType.CIDP : IdentityProviderType.WebSSO;
            }
            catch (Exception ex)
            {
                Log.Warn("Error getting feature flag toolbar.default_to_cidp", ex);
                return null;
            }
        }

        private async Task<string> GetLastToolbarLoginName()
        {
            var toolbarSettings = await _settingsProvider.GetSettingsAsync<ToolbarSettings>();
            return toolbarSettings.LastUserName;
        }

        private void ToolbarContextOnSessionInvalidated(ISession session, RegisterAsyncOperation rao)
        {
            // Blocks the raising thread synchronously until any running lookup, including its
            // remote call, releases the semaphore.
            _semaphoreSlim.Wait();
            try
            {
                _state = State.NoValue;
                _cachedIdentityProviderType = null;
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }

        private enum State
        {
            NoValue,
            ValueAvailable
        }
    }
}
