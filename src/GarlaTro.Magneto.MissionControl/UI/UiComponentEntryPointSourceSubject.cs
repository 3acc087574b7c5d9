/*
 * Merges any number of registered entry point sources into one lookup. The sources are asked in
 * registration order, and the multi-proc host ambassador manager is asked last. Registration
 * returns a disposable that removes the source again. Writers change the list under a lock and
 * publish a fresh array in a volatile field, so lookups read a stable snapshot without taking the
 * lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrariVan.Common;
using GarlaTro.Magneto.Ambassador.Contracts;
using GarlaTro.Magneto.MissionControl.AmbassadorIntegration;
using GarlaTro.Magneto.MissionControl.Contracts;
using System.Reactive.Disposables;

namespace GarlaTro.Magneto.MissionControl.UI
{
    internal sealed class UiComponentEntryPointSourceSubject : IEntryPointSourceSubject, IUiComponentEntryPointSource
    {
        private readonly IMultiProcHostAmbassadorManager _multiProcHostAmbassadorManager;

        private readonly List<IUiComponentEntryPointSource> _sources = new List<IUiComponentEntryPointSource>();

        /// <summary>
        /// A snapshot that is replaced whole and never changed in place, so a lookup can run while
        /// a registration is in progress.
        /// </summary>
        private volatile IEnumerable<IUiComponentEntryPointSource> _currentSources = Enumerable.Empty<IUiComponentEntryPointSource>();

        public UiComponentEntryPointSourceSubject(IMultiProcHostAmbassadorManager multiProcHostAmbassadorManager)
        {
            _multiProcHostAmbassadorManager = multiProcHostAmbassadorManager;
        }

        public IDisposable RegisterEntryPointSource(IUiComponentEntryPointSource source)
        {
            Guard.ArgumentIsNotNull(source, nameof(source));
            lock (_sources)
            {
                _sources.Add(source);
                // A new array each time, so any loop already iterating the previous snapshot is
                // unaffected.
                _currentSources = _sources.ToArray();
            }

            // Return a subscription
            return Disposable.Create(() =>
                {
                    lock (_sources)
                    {
                        // List.Remove drops only the first occurrence, so a source registered
                        // twice needs both subscriptions disposed before it leaves.
                        _sources.Remove(source);
                        _currentSources = _sources.ToArray();
                    }
                });
        }

        public bool TryGetEntryPoint(string applicationInstanceId, IAmbassadorComponentDescriptor descriptor, out DesktopShellApplicationEntryPointInstanceDto entryPoint)
        {
            Guard.ArgumentIsNotNull(descriptor, nameof(descriptor));
            Guard.ArgumentIsNotNull(applicationInstanceId, nameof(applicationInstanceId));

            // The first source that answers true wins, and later sources are not asked.
            foreach (var source in _currentSources)
            {
                if (source.TryGetEntryPoint(applicationInstanceId, descriptor, out entryPoint))
                {
                    return true;
                }
            }

            // Used only when no registered source knows the entry point, including when none is
            // registered.
            return _multiProcHostAmbassadorManager.TryGetEntryPoint(applicationInstanceId, descriptor, out entryPoint);
        }
    }
}
