/*
 * Keeps the in-memory set of layouts keyed by UiKey and tracks which one is current. All reads and
 * writes of the dictionary and of the current reference happen under one lock, and each mutating
 * call then raises a signal outside that lock. LayoutStream turns those signals into sorted
 * snapshot arrays of LayoutStreamItem. GetCurrentLayout throws until Initialize or
 * SetCurrentLayout has set a current layout, and SetCurrentLayout requires that the id already be
 * stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Shell.Contracts.Modularity;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage
{
    [ManualRegistration]
    internal class LayoutProvider : ILayoutProvider, ICurrentLayoutProvider, IDisposable, ILayoutStreamProvider
    {
        private readonly object _layoutsCollectionAccess = new object();
        private readonly IDictionary<UiKey, LayoutDto> _layouts = new Dictionary<UiKey, LayoutDto>();

        private LayoutDto _currentLayout;

        private static readonly UiKey FallbackLayoutId = UiKey.Create("Roaming");

        private static readonly ILog Log = LogManager.GetLogger<LayoutProvider>();
        /// <summary>
        /// The subject holds one replayed item, so a subscriber that arrives after the last change
        /// still receives a snapshot.
        /// </summary>
        private readonly ReplaySubject<Unit> _layoutsSignal = new ReplaySubject<Unit>(1);

        public LayoutProvider()
        {
            // Throttle collapses bursts: three changes within 50 ms produce one snapshot, built 50
            // ms after the last change, so the lock is taken once per burst.
            LayoutStream = _layoutsSignal.Throttle(TimeSpan.FromMilliseconds(50)).Select(unit => BuildLayoutStreamUnit());
        }

        public IObservable<LayoutStreamItem[]> LayoutStream { get; }

        public void Initialize(LayoutDto[] allLayouts, UiKey currentLayoutId)
        {
            // An empty id is logged and replaced by the Roaming fallback rather than rejected,
            // unlike in SetCurrentLayout.
            if (currentLayoutId.IsEmpty)
            {
                Log.Error($"Layout Id should be not empty. Using fallback value '{FallbackLayoutId}'");
                currentLayoutId = FallbackLayoutId;
            }

            lock (_layoutsCollectionAccess)
            {
                // Existing entries are kept and entries with the same id are overwritten, because
                // the dictionary is not cleared first.
                foreach (var newLayout in allLayouts)
                {
                    _layouts[newLayout.Id] = newLayout;
                }

                if (!_layouts.ContainsKey(currentLayoutId))
                {
                    Log.Warn($"Unknown layout '{currentLayoutId}' set in CurrentLayout field");
                    // When the requested current id has no layout, a placeholder named after the
                    // id is stored, so _currentLayout is set by the end of this call.
                    _layouts.Add(currentLayoutId, new LayoutDto(currentLayoutId, currentLayoutId.ToString(), windows: null, windowIds: null));
                }

                _currentLayout = _layouts[currentLayoutId];
            }
            
            _layoutsSignal.OnNext(default);
        }

        public void SetCurrentLayout(UiKey id)
        {
            if (id.IsEmpty)
            {
                throw new ArgumentException("Layout Id should be not empty", nameof(id));
            }

            lock (_layoutsCollectionAccess)
            {
                if (!_layouts.ContainsKey(id))
                {
                    throw new InvalidOperationException($"Trying to set not existing layout '{id}'");
                }
                
                // The flag on the outgoing layout is cleared before the new one is marked, so when
                // id is already current the same object is cleared and then set again.
                if (_currentLayout != null)
                {
                    _currentLayout.IsCurrent = false;
                }

                _currentLayout = _layouts[id];
                _currentLayout.IsCurrent = true;
            }
            
            _layoutsSignal.OnNext(default);
        }

        public LayoutDto GetCurrentLayout()
        {
            lock (_layoutsCollectionAccess)
            {
                if (_currentLayout == null)
                {
                    throw new Exception("Trying to access CurrentLayout while it is not initialized");
                }

                return _currentLayout;
            }
        }

        public LayoutDto GetLayout(UiKey id)
        {
            lock (_layoutsCollectionAccess)
            {
                if (!_layouts.ContainsKey(id))
                {
                    throw new InvalidOperationException($"Trying to access missing layout '{id}'");
                }

                // Returns the stored object itself, so later changes from RenameLayout or
                // SetCurrentLayout are visible through it.
                return _layouts[id];
            }
        }

        public void AddOrUpdateLayout(LayoutDto dto)
        {
            lock (_layoutsCollectionAccess)
            {
                // Replacing the current layout's id also moves _currentLayout to the new object.
                _layouts[dto.Id] = dto;

                if (_currentLayout != null && _currentLayout.Id == dto.Id)
                {
                    _currentLayout = dto;
                    _currentLayout.IsCurrent = true;
                }
            }
            
            _layoutsSignal.OnNext(default);
        }

        public void RenameLayout(UiKey id, string name)
        {
            lock (_layoutsCollectionAccess)
            {
                if (_layouts.ContainsKey(id))
                {
                    // Renames the shared DTO in place, and an unknown id is added as an empty
                    // layout instead of failing.
                    _layouts[id].Name = name;
                }
                else
                {
                    Log.Warn($"Trying to update not existing layout '{id}':'{name}'. Adding it instead.");
                    _layouts.Add(id, new LayoutDto(id, name, windows: null, windowIds: null));
                }
            }
            
            _layoutsSignal.OnNext(default);
        }

        public void DeleteLayout(UiKey id)
        {
            lock (_layoutsCollectionAccess)
            {            
                // Remove returns false for an unknown id, which is only logged; the signal still
                // fires.
                if (!_layouts.Remove(id))
                {
                    Log.Warn($"Trying to delete not existing layout '{id}'");
                }
            }
            
            _layoutsSignal.OnNext(default);
        }

        public LayoutDto[] GetAllLayouts()
        {
            lock (_layoutsCollectionAccess)
            {
                // Copies the values into a new array so callers can enumerate it without the lock,
                // while the DTOs themselves stay shared.
                return _layouts.Values.ToArray();
            }
        }

        private LayoutStreamItem[] BuildLayoutStreamUnit()
        {
            LayoutStreamItem[] result;

            lock (_layoutsCollectionAccess)
            {
                // Runs on the scheduler used by Throttle and takes the lock itself. Current is
                // found by comparing ids with _currentLayout rather than from the DTO flag. For
                // example, a layout with 3 WindowKeys and 2 windows whose Saved is non-null gives
                // an item with counts 3 and 2, and the items are ordered by Name.
                result = _layouts
                         .Select(l => new LayoutStreamItem(l.Key, l.Value.Name, l.Value.WindowKeys.Count,
                                                           l.Value.Windows.Count(w => w.Saved != null))
                         {
                             IsCurrent = l.Key == _currentLayout?.Id
                         }).OrderBy(l => l.Name).ToArray();

            }

            return result;
        }

        public void Dispose()
        {
            // Releases the subject that feeds LayoutStream and leaves the stored layouts as they
            // are.
            _layoutsSignal.Dispose();
        }
    }
}
