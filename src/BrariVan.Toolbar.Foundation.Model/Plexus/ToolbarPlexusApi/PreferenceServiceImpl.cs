/*
 * Exposes user preferences over Plexus interop: one-shot load and save calls are forwarded to the
 * user preferences provider, and a streaming call lets clients follow changes to a key. The
 * provider's PreferenceUpdated event feeds HandlePreferenceChange, which pushes each update into
 * every per-key subject whose key it matches. Clients that called OnPreferenceChanged receive
 * those updates through their response stream.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Preferences;
using BrariVan.Toolbar.WebBrowsers.Contracts;
using Generated.BrariVan;
using static Generated.BrariVan.ToolbarClient;
using Google.Protobuf.WellKnownTypes;
using Plexus;
using Plexus.Channels;
using Plexus.Interop;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.ToolbarPlexusApi
{
    internal sealed class PreferenceServiceImpl
        : IPreferenceServiceImpl
            , PreferenceService.ILoadPreferenceImpl
            , PreferenceService.ISavePreferenceImpl
            , PreferenceService.IOnPreferenceChangedImpl
    {
        private static readonly ILogger Log = LogManager.GetLogger<PreferenceServiceImpl>();
        
        private readonly IUserPreferencesServiceProvider _preferencesServiceProvider;
        /// <summary>
        /// One subject per subscribed preference key, shared by all clients streaming that key;
        /// guarded by locking on the dictionary itself, since interop calls and provider events can
        /// arrive concurrently.
        /// </summary>
        private readonly Dictionary<string, Subject<LoadPreferenceResponse>> _keyToResponseMap = new Dictionary<string, Subject<LoadPreferenceResponse>>();
        
        public PreferenceServiceImpl(Func<IUserPreferencesServiceProvider> userPreferencesServiceProviderFactory)
        {
            // The factory is invoked once here, so every call on this instance uses the same
            // provider.
            _preferencesServiceProvider = userPreferencesServiceProviderFactory();
            // Subscribing in the constructor means updates are routed for the whole lifetime of
            // the instance, even before any client streams a key.
            _preferencesServiceProvider.PreferenceUpdated += HandlePreferenceChange;
        }

        public async Task<LoadPreferenceResponse> LoadPreference(LoadPreferenceRequest request, MethodCallContext context)
        {
            Log.Info("Retrieving preferences for key '{0}' requested by {1}", request.PreferenceKey, context);
            // ConfigureAwait(false) lets the response be built on any thread; the key is echoed
            // back so the caller can match the reply to its request.
            var prefValue = await _preferencesServiceProvider
                .LoadFromPreferences(request.PreferenceKey)
                .ConfigureAwait(false);
            var loadPreferenceResponse = new LoadPreferenceResponse
                                         {
                                             PreferenceKey = request.PreferenceKey,
                                             PreferenceData = prefValue
                                         };
            Log.Info("Retrieved preference for key '{0}' requested by {1}", request.PreferenceKey, context);
            return loadPreferenceResponse;
        }

        public Task OnPreferenceChanged(
            LoadPreferenceRequest request, IWritableChannel<LoadPreferenceResponse> responseStream, MethodCallContext context)
        {
            Log.Info("OnPreferenceChanged() called {{{0}}}", context);
            lock (_keyToResponseMap)
            {
                // A second client for an already-subscribed key reuses the existing subject, so
                // one update reaches both streams.
                if (_keyToResponseMap.TryGetValue(request.PreferenceKey, out var subj))
                {
                    Log.Debug("OnPreferenceChanged() completed {{{0}}}", context);
                    // The returned task tracks piping into this caller's stream until the call's
                    // cancellation token fires; the subject itself stays in the map.
                    return subj.PipeAsync(responseStream, cancellationToken: context.CancellationToken);   
                }

                // A Subject keeps no past values, so a new stream sees only changes published
                // after it subscribes; current values come from LoadPreference.
                subj = new Subject<LoadPreferenceResponse>();
                _keyToResponseMap.Add(request.PreferenceKey, subj);
                Log.Debug("OnPreferenceChanged() completed {{{0}}}", context);
                return subj.PipeAsync(responseStream, cancellationToken: context.CancellationToken);
            }
        }

        public async Task<Empty> SavePreference(SavePreferenceRequest request, MethodCallContext context)
        {
            await _preferencesServiceProvider.SaveToPreferences(request.PreferenceKey, request.PreferenceData)
                                              .ConfigureAwait(false);
            return new Empty();
        }
        
        private void HandlePreferenceChange(PreferenceUpdateDto update)
        {
            var loadPreferenceResponse = new LoadPreferenceResponse
                                         {
                                             PreferenceKey = update.Key,
                                             PreferenceData = update.Data
                                         };

            try
            {
                lock (_keyToResponseMap)
                {
                    // OnNext runs while the lock is held, so pushing into the piped streams
                    // happens under it and blocks new subscriptions until it returns.
                    foreach (var kv in _keyToResponseMap)
                    {
                        // Matching is by substring, not equality: a stream on key "theme" receives
                        // an update whose key is "theme.dark", and an empty subscribed key
                        // receives every update.
                        if (loadPreferenceResponse.PreferenceKey.Contains(kv.Key))
                            kv.Value.OnNext(loadPreferenceResponse);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged rather than rethrown so the provider's event raiser is not
                // disrupted; any subjects after the failing one miss this update.
                Log.Warn("Unable to publish for OnPreferenceChanged " + ex);
            }
        }
    }
}
