/*
 * Tracks launch state for desktop shell entry point instances, keyed by entry point instance id
 * plus application id. BeginLaunch stores the launch message, asks mission control to start the
 * entry point, then gets or creates the state for the returned instance; states can also be
 * created straight from an instance through the two GetOrCreate methods. Each state is built once
 * per stored entry, picks up any pending launch message, and drops that message when preparation
 * completes. When its close task ends, the state removes its own entry, after a delay if the close
 * faulted or was cancelled.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Common.Logging;
using GarlaTro.Magneto.MissionControl.Contracts;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShellApp;
using BrariVan.Toolbar.Foundation.Threading;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShell;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    internal sealed class DesktopShellAppLaunchRepository : IDesktopShellAppLaunchRepository
    {
        private static readonly ILog Log = LogManager.GetLogger<DesktopShellAppLaunchRepository>();
        /// <summary>
        /// How long a state whose close task faulted or was cancelled stays in the dictionary
        /// before it is removed.
        /// </summary>
        private static readonly TimeSpan LaunchStateRemoveFromCacheTimeOut = TimeSpan.FromMinutes(1);

        private readonly IMissionControlForToolbar _desktopShellServiceConsumer;
        private readonly IDesktopShellAppLaunchStateFactory _desktopShellAppLaunchStateFactory;
        private readonly ITimedTaskFactory _timedTaskFactory;
        /// <summary>
        /// Values are Lazy so that when GetOrAdd or AddOrUpdate race and run their factory more
        /// than once, only the Lazy that ends up stored is evaluated, and CreateLaunchStateInternal
        /// with its continuations runs once per stored entry.
        /// </summary>
        private readonly ConcurrentDictionary<EntryPointKey, Lazy<IDesktopShellAppLaunchState>> _states =
            new ConcurrentDictionary<EntryPointKey, Lazy<IDesktopShellAppLaunchState>>();
        // It is possible that we can launch App Entry Point before the DesktopShellAppLaunchState is created, so
        // we need to store launch messages so they are accessible.
        private readonly ConcurrentDictionary<EntryPointKey, IDesktopShellAppLaunchMessage> _currentLaunchMessages =
            new ConcurrentDictionary<EntryPointKey, IDesktopShellAppLaunchMessage>();
            
        public DesktopShellAppLaunchRepository(IMissionControlForToolbar desktopShellServiceConsumer, IDesktopShellAppLaunchStateFactory desktopShellAppLaunchStateFactory, ITimedTaskFactory timedTaskFactory)
        {
            _desktopShellServiceConsumer = desktopShellServiceConsumer;
            _desktopShellAppLaunchStateFactory = desktopShellAppLaunchStateFactory;
            _timedTaskFactory = timedTaskFactory;
        }

        public bool TryGetLaunchState(DesktopShellApplicationEntryPointInstanceDto instance,
            out IDesktopShellAppLaunchState state)
        {
            // Reading Value creates the state now if the stored Lazy has not been evaluated yet.
            if (_states.TryGetValue(ToEntryPointKey(instance), out var lazyState))
            {
                state = lazyState.Value;
                return true;
            }

            state = null;
            return false;
        }

        public async Task<IDesktopShellAppLaunchState> BeginLaunch(IDesktopShellAppLaunchMessage launchMessage)
        {
            
            // The app instance id is used as the entry point launch id and the bundle app key as
            // the application id; this key must equal the one ToEntryPointKey builds from the
            // returned instance, or CreateLaunchStateInternal will not find the message.
            var entryPointLaunchId = launchMessage.AppInstanceId;
            var request = new DesktopShellApplicationEntryPointDto(launchMessage.EntryPointBundleAppKey, launchMessage.EntryPointKey);
            var entryPointKey = new EntryPointKey(entryPointLaunchId, launchMessage.EntryPointBundleAppKey);
            // Stored before the launch request, so a state created for this instance, even before
            // the await below resumes, can find the message; TryAdd keeps any message already
            // stored under the same key.
            _currentLaunchMessages.TryAdd(entryPointKey, launchMessage);
            try
            {
                var instance = await _desktopShellServiceConsumer.StartEntryPointLaunch(new DesktopShellEntryPointLaunchRequestDto(request, entryPointLaunchId, launchMessage.LaunchInPreparedArea)).ConfigureAwait(false);
                return GetOrCreateLaunchState(instance);
            }
            catch
            {
                // On failure the message is dropped so it does not linger, and the exception is
                // rethrown unchanged.
                _currentLaunchMessages.TryRemove(entryPointKey, out launchMessage);
                throw;
            }
        }

        public IDesktopShellAppLaunchState GetOrCreateLaunchState(DesktopShellApplicationEntryPointInstanceDto instance)
        {
            // An existing entry is returned as is, even one whose close has completed and which is
            // still waiting out the removal delay.
            return _states.GetOrAdd(
                ToEntryPointKey(instance),
                _ => new Lazy<IDesktopShellAppLaunchState>(() => CreateLaunchStateInternal(instance))
            ).Value;
        }

        public IDesktopShellAppLaunchState GetOrCreateLayoutLaunchState(
            DesktopShellApplicationEntryPointInstanceDto instance)
        {
            // Unlike GetOrCreateLaunchState, this replaces an entry whose state has already closed
            // with a fresh Lazy, so the entry point can get a new state while the old one still
            // waits to be removed.
            var addOrUpdate = _states.AddOrUpdate(
                ToEntryPointKey(instance),
                _ => new Lazy<IDesktopShellAppLaunchState>(() => CreateLaunchStateInternal(instance)),
                (_, old) =>
                {
                    // IsValueCreated is checked first so the update callback never forces creation
                    // of a state just to look at its close task; an unevaluated Lazy is kept.
                    if (old.IsValueCreated && old.Value.CloseCompletion.IsCompleted)
                    {
                        return new Lazy<IDesktopShellAppLaunchState>(() => CreateLaunchStateInternal(instance));
                    }

                    return old;
                }
            );
            
            return addOrUpdate.Value;
        }

        public bool TryGetLaunchMessage(DesktopShellApplicationEntryPointInstanceDto instance,
            out IDesktopShellAppLaunchMessage launchMessage)
        {
            // A message is present from BeginLaunch until the launch request fails or the matching
            // state's preparation completes.
            return _currentLaunchMessages.TryGetValue(ToEntryPointKey(instance), out launchMessage);
        }

        public void Clear()
        {
            // Only states are cleared; pending launch messages stay, and close continuations of
            // cleared states later find no matching entry to remove.
            _states.Clear();
        }

        private IDesktopShellAppLaunchState CreateLaunchStateInternal(DesktopShellApplicationEntryPointInstanceDto instance)
        {
            // Used only in log lines.
            var launchStateId = instance.EntryPoint.EntryPointInstanceId;
            Log.InfoFormat("Creating launch state {0}", launchStateId);
            // When no message was stored for this key, the factory receives null.
            _currentLaunchMessages.TryGetValue(ToEntryPointKey(instance), out var launchMessage);
            var launchState = _desktopShellAppLaunchStateFactory.Create(instance, launchMessage);

            if (launchMessage != null)
            {
                // Until preparation completes, TryGetLaunchMessage can still return the message;
                // afterwards it is removed.
                launchState.PrepareCompletion.ContinueWithSynchronously(prepared =>
                {
                    _currentLaunchMessages.TryRemove(ToEntryPointKey(instance), out _);
                });
            }
            // Runs on the thread pool once the close task ends; a close that neither faulted nor
            // was cancelled removes the entry without waiting.
            launchState.CloseCompletion.ContinueWithOnThreadPool(async t =>
            {
                if (t.IsFaulted || t.IsCanceled)
                {
                    // The reason for pausing here is that a closed (aborted) app (e.g. Swift)
                    // appears to be removed from the cache while its App Tile is still visible,
                    // preventing the app from being launched again since a new state isn't created.
                    Log.InfoFormat("Desktop shell entry point instance {0} closed with exception. Waiting {1} before removing it from cache.", launchStateId, LaunchStateRemoveFromCacheTimeOut);
                    await _timedTaskFactory.Delay(LaunchStateRemoveFromCacheTimeOut)
                        .ConfigureAwait(false);
                }

                // Only this state is removed; if GetOrCreateLayoutLaunchState has already put a new
                // state under the same key, that newer state is kept.
                var key = ToEntryPointKey(instance);
                // Removing through ICollection with the key and value pair deletes the entry only
                // if it still holds this same Lazy, so a replacement stored between the lookup and
                // the removal survives.
                if (_states.TryGetValue(key, out var current) && ReferenceEquals(current.Value, launchState))
                {
                    ((ICollection<KeyValuePair<EntryPointKey, Lazy<IDesktopShellAppLaunchState>>>)_states)
                        .Remove(new KeyValuePair<EntryPointKey, Lazy<IDesktopShellAppLaunchState>>(key, current));
                }
                // Logged whether or not the entry was still present.
                Log.DebugFormat("Removed launch state {0}", launchStateId);

            });
            return launchState;
        }

        private EntryPointKey ToEntryPointKey(DesktopShellApplicationEntryPointInstanceDto dto)
        {
            // Two instances with the same entry point instance id under different applications get
            // separate keys.
            return new EntryPointKey(dto.EntryPoint.EntryPointInstanceId, dto.Application.ApplicationId);
        }

        /// <summary>
        /// Value-type key that compares both strings ordinally; null fields are allowed and hash as
        /// zero.
        /// </summary>
        private struct EntryPointKey : IEquatable<EntryPointKey>
        {
            private readonly string _entryPointLaunchId;
            private readonly string _applicationId;

            public EntryPointKey(string entryPointLaunchId, string applicationId)
            {
                _entryPointLaunchId = entryPointLaunchId;
                _applicationId = applicationId;
            }

            public string EntryPointLaunchId => _entryPointLaunchId;
            public string ApplicationId => _applicationId;
            
            public bool Equals(EntryPointKey other)
            {
                return string.Equals(_entryPointLaunchId, other._entryPointLaunchId) && string.Equals(_applicationId, other._applicationId);
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj)) return false;
                return obj is EntryPointKey && Equals((EntryPointKey) obj);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    // Combines the two hashes by multiplying by 397 and XOR; unchecked lets the
                    // multiplication wrap instead of throwing under a checked build.
                    return ((_entryPointLaunchId != null ? _entryPointLaunchId.GetHashCode() : 0) * 397) ^ (_applicationId != null ? _applicationId.GetHashCode() : 0);
                }
            }

            public static bool operator ==(EntryPointKey left, EntryPointKey right)
            {
                return left.Equals(right);
            }

            public static bool operator !=(EntryPointKey left, EntryPointKey right)
            {
                return !left.Equals(right);
            }
        }
    }
}
