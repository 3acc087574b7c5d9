/*
 * Serves an auth token stream over Plexus interop: each GetAuthTokenStream call subscribes to the
 * SAML provider's stream and forwards each passing SAML assertion to the caller's channel until
 * the call is cancelled or evicted. Calls are keyed by consumer app id and instance id, and a
 * shared dictionary of linked cancellation sources, guarded by a lock on itself, caps how many
 * live streams one app instance may hold. The cap and the send timeout come from preferences, each
 * read lazily once. The consumer's app record, found through the interop repository and the apps
 * cache, picks the SAML type and the required login level used to filter tokens.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Autofac;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.Foundation.Authentication;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.PreferencesService;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Synapse.Client.Provide;
using Generated.BrariVan;
using Google.Protobuf.WellKnownTypes;
using Plexus.Channels;
using Plexus.Interop;
using CoreLoginModel = BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.ToolbarPlexusApi
{
    internal sealed class AuthServiceImpl : ToolbarClient.IAuthServiceImpl, AuthService.IGetAuthTokenStreamImpl
    {
        private const int DefaultMaxSubscriptionsPerAppInstance = 10;
        private const int DefaultSubscriptionSendTimeoutSec = 180;
        private const string MaxSubscriptionsPerAppInstancePreferenceKey =
            "Toolbar/AuthTokenSubscription/MaxCountOfSubscriptionsPerAppInstance";

        private const string SubscriptionSendTimeoutPreferenceKey =
            "Toolbar/AuthTokenSubscription/AuthTokenSendTimeoutSec";

        private static readonly ILog Log = LogManager.GetLogger<AuthServiceImpl>();

        private readonly ISamlServiceProvider _samlServiceProvider;
        private readonly IPreferencesManager _preferenceManager;
        private readonly IInteropAppInstancesRepository _interopAppInstancesRepository;
        private readonly IAppsCache _appsCache;
        private readonly
            Toolbar.DataAccess.AuthenticationService.IRequiredAuthenticationProvider
            _requiredAuthenticationProvider;

        private readonly
            Toolbar.DataAccess.FeatureFlags.IFeatureFlagManager
            _featureFlagManager;

        private readonly IToolbarContext _toolbarContext;

        /// <summary>
        /// Each preference read starts on the first subscription, and its task is reused by every
        /// later call, so a preference changed afterwards is not seen by this instance.
        /// </summary>
        private readonly Lazy<Task<int>> _getMaxSubscriptionsPerAppInstance;
        private readonly Lazy<Task<TimeSpan>> _getTimeout;
        /// <summary>
        /// Per originator, the cancellation sources of its live streams in arrival order, oldest
        /// first; entries are added and removed only under a lock on this dictionary, and a key is
        /// dropped once its list empties.
        /// </summary>
        private readonly Dictionary<string, LinkedList<CancellationTokenSource>>
            _activeSubscriptions = new();

        public AuthServiceImpl(
            ISamlServiceProvider samlServiceProvider,
            IPreferencesManager preferenceManager,
            IInteropAppInstancesRepository interopAppInstancesRepository,
            IAppsCache appsCache,
            Toolbar.DataAccess.AuthenticationService.IRequiredAuthenticationProvider requiredAuthenticationProvider,
            Toolbar.DataAccess.FeatureFlags.IFeatureFlagManager featureFlagManager,
            IToolbarContext toolbarContext
        )
        {
            _samlServiceProvider = samlServiceProvider;
            _preferenceManager = preferenceManager;
            _interopAppInstancesRepository = interopAppInstancesRepository;
            _appsCache = appsCache;
            _requiredAuthenticationProvider = requiredAuthenticationProvider;
            _featureFlagManager = featureFlagManager;
            _toolbarContext = toolbarContext;

            _getMaxSubscriptionsPerAppInstance = new Lazy<Task<int>>(
                GetMaxSubscriptionsPerAppInstance
            );
            _getTimeout = new Lazy<Task<TimeSpan>>(
                GetSubscriptionSendTimeout
            );
        }

        /// <summary>
        /// Runs for the whole life of one streaming call: it registers the call, enforces the
        /// per-instance cap, pumps tokens, then unregisters in finally however the pump ends.
        /// </summary>
        public async Task GetAuthTokenStream(
            Empty request,
            IWritableChannel<AuthToken> responseStream,
            MethodCallContext context
        )
        {
            // Key such as "appA#3", so two instances of the same app are counted separately.
            var originator =
                $"{context.ConsumerApplicationId}#{context.ConsumerApplicationInstanceId}";
            var maxSubscriptionsPerAppInstance =
                await _getMaxSubscriptionsPerAppInstance.Value.ConfigureAwait(false);
            var sendTimeout =
                await _getTimeout.Value.ConfigureAwait(false);

            Log.Debug($"GetAuthTokenStream subscribing {originator}");

            // Linked to the call's token, so the pump stops either when the caller cancels or when
            // a newer call evicts this one; it is disposed only after the finally block has
            // unregistered it.
            using var subscriptionCancellation =
                CancellationTokenSource.CreateLinkedTokenSource(context.CancellationToken);

            LinkedList<CancellationTokenSource> subscriptionsList;

            lock (_activeSubscriptions)
            {
                if (!_activeSubscriptions.TryGetValue(
                    originator,
                    out subscriptionsList
                ))
                {
                    subscriptionsList = new LinkedList<CancellationTokenSource>();
                    _activeSubscriptions[originator] = subscriptionsList;
                }

                _ = subscriptionsList.AddLast(subscriptionCancellation);
                // Example: with the default cap of 10, the 11th call from one instance makes the
                // count 11, so the oldest call is cancelled and dropped, leaving 10. With a cap of
                // 0 or less, the new call is the only entry and so cancels itself.
                if (subscriptionsList.Count > maxSubscriptionsPerAppInstance)
                {
                    Log.Warn(
                        $"Too many subscriptions from {originator}: {subscriptionsList.Count} > {maxSubscriptionsPerAppInstance}. Cancelling the oldest one."
                    );

                    var cancellationToken = subscriptionsList.First!.Value;

                    // Removed here under the lock, so when the evicted call reaches its own
                    // finally, its Remove just returns false.
                    subscriptionsList.RemoveFirst();
                    cancellationToken.Cancel();
                }
                else
                {
                    Log.Debug(
                        $"Adding new subscription from {originator}. There are {subscriptionsList.Count} total subscriptions from the same app instance."
                    );
                }
            }

            try
            {
                await SendTokensToWritableChannel(
                    responseStream,
                    originator,
                    context,
                    subscriptionCancellation.Token,
                    sendTimeout
                ).ConfigureAwait(false);
            }
            finally
            {
                // Runs on success, fault or cancellation; dropping an empty list keeps the
                // dictionary from holding one key for every instance ever seen.
                lock (_activeSubscriptions)
                {
                    _ = subscriptionsList.Remove(subscriptionCancellation);
                    if (subscriptionsList.Count == 0)
                    {
                        _ = _activeSubscriptions.Remove(originator);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the caller's required authentication once, then bridges the SAML stream into
        /// the response channel, returning when the PipeAsync task completes.
        /// </summary>
        private async Task SendTokensToWritableChannel(
            IWritableChannel<AuthToken> responseStream,
            string originator,
            MethodCallContext context,
            CancellationToken cancellationToken,
            TimeSpan sendTimeout
        )
        {
            var appRequiredAuthentication = GetAppRequiredAuthenticationOrDefault(context);
            // Read once per call, so changing the flag affects only streams opened afterwards.
            var dontStream1FASamlTokensTo2FAApps = await _featureFlagManager.GetFlagValueAsync("toolbar.interop.dont_stream_1FA_saml_tokens_to_2FA_app_plexus", false);

            // Each subscription to this observable opens its own SAML subscription through the
            // local function below; the cancellation token and the send timeout are handed to
            // PipeAsync.
            await Observable.Create<AuthToken>(ConnectToRepeatedValueProvider).PipeAsync(
                responseStream,
                cancellationToken,
                sendTimeout
            ).ConfigureAwait(false);

            IDisposable ConnectToRepeatedValueProvider(
                IObserver<AuthToken> obs
            )
            {
                // GetAppCidpSupported decides which SAML stream, CIDP or WebSSO, is listened to.
                var subscription =
                    _samlServiceProvider.GetSamlStreaming(GetAppCidpSupported(context))
                        .Where(session =>
                            {
                                // Local anonymous sessions pass regardless of the flag or the
                                // app's requirement.
                                if (session.LoginType == CoreLoginModel.LoginType.LocalAnonymous)
                                {
                                    return true;
                                }

                                // Example: with the flag on and an app whose required
                                // authentication does not match the session's login type according
                                // to Matches, the token is logged and skipped; with the flag off
                                // every session passes.
                                if (dontStream1FASamlTokensTo2FAApps &&
                                    !_requiredAuthenticationProvider.Matches(appRequiredAuthentication, session.LoginType))
                                {
                                    Log.Info($"Originator's \"{originator}\" required login is {appRequiredAuthentication}. So token with login type {session.LoginType} would not be sent to the stream.");
                                    return false;
                                }

                                return true;
                            })
                        .Subscribe(
                            next =>
                            {
                                Log.Debug(
                                    $"GetAuthTokenStream.OnNext handling by {originator}; saml login type: \"{next.LoginType}\""
                                );
                                // Only the assertion text is sent to the consumer; the login type
                                // and other session data stay local.
                                obs.OnNext(
                                    new AuthToken { AuthTokenString = next.SamlAssertion }
                                );
                                Log.Debug(
                                    $"GetAuthTokenStream.OnNext handled by {originator}"
                                );
                            },
                            ex =>
                            {
                                Log.Debug($"GetAuthTokenStream.OnError handling by {originator}");
                                // Errors and completion of the SAML stream are forwarded to the
                                // piped observer unchanged.
                                obs.OnError(ex);
                                Log.Debug($"GetAuthTokenStream.OnError handled by {originator}");
                            },
                            () =>
                            {
                                Log.Debug(
                                    $"GetAuthTokenStream.OnCompleted handling by {originator}"
                                );
                                obs.OnCompleted();
                                Log.Debug($"GetAuthTokenStream.OnCompleted handled by {originator}");
                            }
                        );
                Log.Debug($"GetAuthTokenStream subscribed {originator}");

                // Disposing the returned handle, which Observable.Create does when the
                // subscription is torn down, releases the SAML subscription.
                return Disposable.Create(() =>
                {
                    Log.Debug($"GetAuthTokenStream unsubscribing {originator}");
                    subscription.Dispose();
                    Log.Debug($"GetAuthTokenStream unsubscribed {originator}");
                });
            }
        }

        /// <summary>
        /// Maps the Plexus app id and instance id to an app key, then to the cached app; returns
        /// null, with a warning, when either step finds nothing.
        /// </summary>
        private IToolbarApp? GetApp(MethodCallContext context)
        {
            var appKey = _interopAppInstancesRepository.GetAppKeyForPlexusInteropId(
                context.ConsumerApplicationInstanceId,
                context.ConsumerApplicationId
            );

            if (appKey == null)
            {
                Log.Warn(
                    $"Cannot retrieve Application Key for Plexus Component ID \"{context.ConsumerApplicationId}\""
                );

                return null;
            }

            var app = _appsCache.GetAppOrNull(appKey);

            if (app == null)
            {
                Log.Warn($"Cannot retrieve app for Application Key \"{appKey}\"");
            }

            return app;
        }

        /// <summary>
        /// Apps that cannot be resolved get RequiredAuthentication.Any.
        /// </summary>
        private DataAccess.MyAppsService.RequiredAuthentication GetAppRequiredAuthenticationOrDefault(
            MethodCallContext context
        )
        {
            var app = GetApp(context);
            var requiredAuthentication = app?.RequiredAuthentication ?? DataAccess.MyAppsService.RequiredAuthentication.Any;

            Log.Info($"Application with Application Key \"{app?.AppKey}\" and Plexus Component ID \"{context.ConsumerApplicationId}\" requires \"{requiredAuthentication}\" authentication type ");

            return requiredAuthentication;
        }

        /// <summary>
        /// Returns true for CIDP SAML and false for WebSSO. A resolved app's CidpSupported value
        /// decides; for an unknown app the toolbar's current session decides, and with no session
        /// the comparison is false, so WebSSO is chosen.
        /// </summary>
        private bool GetAppCidpSupported(
            MethodCallContext context
        )
        {
            if (_featureFlagManager.GetFlagValue("toolbar.interop.default_saml_streaming_to_toolbars_idp", false))
            {
                var app = GetApp(context);

                if (app != null)
                {
                    var cidpSupported = app.CidpSupported;
                    Log.Info($"Application with Plexus Component ID \"{context.ConsumerApplicationId}\" has Application Key \"{app.AppKey}\" and requires \"{(cidpSupported ? "CIDP" : "WebSSO")}\" SAML");
                    return cidpSupported;
                }

                var identityProviderType = _toolbarContext.Session?.IdentityProvider == IdentityProviderType.CIDP;
                Log.Info($"Application with Plexus Component ID \"{context.ConsumerApplicationId}\" has an unknown Application Key and requires unknown SAML type. Will use Toolbar's primary SAML - {_toolbarContext.Session?.IdentityProvider}");
                return identityProviderType;
            }
            else
            {
                var app = GetApp(context);

                if (app != null)
                {
                    var cidpSupported = app.CidpSupported;
                    Log.Info($"Application with Plexus Component ID \"{context.ConsumerApplicationId}\" has Application Key \"{app.AppKey}\" and requires \"{(cidpSupported ? "CIDP" : "WebSSO")}\" SAML");
                    return cidpSupported;
                }

                var identityProviderType = _toolbarContext.Session?.IdentityProvider == IdentityProviderType.CIDP;
                Log.Info($"Application with Plexus Component ID \"{context.ConsumerApplicationId}\" has an unknown Application Key and requires unknown SAML type. Will use Toolbar's primary SAML - {_toolbarContext.Session?.IdentityProvider}");
                return identityProviderType;
            }
        }

        /// <summary>
        /// DefaultMaxSubscriptionsPerAppInstance (10) is passed to the preference manager as the
        /// default value.
        /// </summary>
        private async Task<int> GetMaxSubscriptionsPerAppInstance()
        {
            var value = await _preferenceManager
                .GetValueAsync(
                    MaxSubscriptionsPerAppInstancePreferenceKey,
                    DefaultMaxSubscriptionsPerAppInstance
                )
                .ConfigureAwait(false);

            Log.Info($"Max allowed subscriptions per instance: {value}");
            return value;
        }

        /// <summary>
        /// The preference is in whole seconds; the default of 180 becomes a three-minute TimeSpan.
        /// </summary>
        private async Task<TimeSpan> GetSubscriptionSendTimeout()
        {
            var value = await _preferenceManager
                .GetValueAsync(
                    SubscriptionSendTimeoutPreferenceKey,
                    DefaultSubscriptionSendTimeoutSec
                )
                .ConfigureAwait(false);

            Log.Info($"Subscription send timeout (sec): {value}");
            return TimeSpan.FromSeconds(value);
        }
    }
}
