/*
 * Tracks which windows belong to which group and keeps that mapping in step with a shared
 * IWindowGroupStorage, using a position calculator to snap moved windows and to decide which
 * windows are adjacent and should be grouped. Membership changes run through
 * ExecuteStorageSynchronizationOperation, which reloads from storage, applies the change and
 * repeats if saving fails. Groups are never edited in place: a change removes a group and adds
 * newly created ones, and AddGroup tells the windows their new grouping. Move, minimize, restore
 * and bring-to-front act through the view from GetActivePosition, so the window that triggered the
 * call is handled apart from the rest.
 */
namespace GarlaTro.Magneto.UI.Magnetism
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using BrariVan.Common;
    using GarlaTro.UI.Drawing;

    internal class WindowGroupRepository : IWindowGroupRepository
    {
        /// <summary>
        /// Two indexes over the same groups, one keyed by each member handle and one by group id.
        /// _handles also serves as the lock object for both.
        /// </summary>
        private readonly Dictionary<IntPtr, IWindowGroup> _handles = new Dictionary<IntPtr, IWindowGroup>();
        private readonly Dictionary<Guid, IWindowGroup> _groups = new Dictionary<Guid, IWindowGroup>();

        private readonly IWindowGroupStorage _storage;
        private readonly IWindowGroupFactory _factory;
        private readonly IPositionCalculator _strategy;

        public WindowGroupRepository(IPositionCalculator strategy, IWindowGroupFactory factory, IWindowGroupStorage storage)
        {
            Guard.ArgumentIsNotNull(factory, nameof(factory));
            Guard.ArgumentIsNotNull(strategy, nameof(strategy));
            Guard.ArgumentIsNotNull(storage, nameof(storage));

            this._strategy = strategy;
            this._factory = factory;
            this._storage = storage;
        }

        public void Register(IntPtr windowHandle)
        {
            this.ExecuteStorageSynchronizationOperation(() =>
                {
                    var group = this._factory.Create(windowHandle);
                    this.AddGroup(group);
                });
        }

        public void Register(IntPtr windowHandle, Guid groupId)
        {
            this.ExecuteStorageSynchronizationOperation(() =>
                {
                    IWindowGroup group;
                    lock (this._handles)
                    {
                        // Joining an existing id removes that group and rebuilds it with the old
                        // handles plus the new one under the same id. An unknown id starts a
                        // one-window group with that id.
                        if (this._groups.TryGetValue(groupId, out group))
                        {
                            var handles = group.Handles.ToList();
                            handles.Add(windowHandle);

                            this.RemoveGroup(group);
                            group = this._factory.Create(groupId, handles);
                        }
                        else
                        {
                            group = this._factory.Create(groupId, windowHandle);
                        }
                    }

                    this.AddGroup(group);
                });
        }

        public void Unregister(IntPtr windowHandle)
        {
            this.ExecuteStorageSynchronizationOperation(() =>
                {
                    this.RemoveWindow(windowHandle);
                });
        }
        
        public void Ungroup(IntPtr windowHandle)
        {
            this.ExecuteStorageSynchronizationOperation(() =>
                {
                    // The new one-window group has a fresh id; it is added after RemoveWindow has
                    // regrouped the remaining windows.
                    var group = this._factory.Create(windowHandle);
                    this.RemoveWindow(windowHandle);
                    this.AddGroup(group);
                });
        }

        public void Refresh()
        {
            // A reload already builds every group from live window rectangles, so the per-group
            // Refresh runs only when storage was unchanged.
            if (!this.LoadFromStorage(false))
            {
                foreach (var group in this.GetGroups())
                {
                    group.Refresh();
                }
            }
        }

        public void BringToFront(IntPtr windowHandle)
        {
            // BringToFront, Minimize and Restore reload first if storage changed, then act on the
            // other windows of the group through the active view.
            this.LoadFromStorage(false);
            IWindowGroup group;
            if (this.TryGetActiveGroup(windowHandle, out group))
            {
                group.BringToFront();
            }
        }

        public void EnableResize(IntPtr windowHandle)
        {
            // Resize requests go to the whole group and do not reload from storage.
            IWindowGroup group;
            if (this.TryGetGroup(windowHandle, out group))
            {
                group.EnableResize();
            }
        }

        public void DisableResize(IntPtr windowHandle)
        {
            IWindowGroup group;
            if (this.TryGetGroup(windowHandle, out group))
            {
                group.DisableResize();
            }
        }

        public void Minimize(IntPtr windowHandle)
        {
            this.LoadFromStorage(false);
            IWindowGroup group;
            if (this.TryGetActiveGroup(windowHandle, out group))
            {
                group.Minimize();
            }
        }

        public void Restore(IntPtr windowHandle)
        {
            this.LoadFromStorage(false);
            IWindowGroup group;
            if (this.TryGetActiveGroup(windowHandle, out group))
            {
                group.Restore();
            }
        }

        public MoveWindowResult Move(IntPtr windowHandle, Point point)
        {
            IWindowGroup positionWrapper;
            // An unregistered window gets MoveWindowResult.Empty. Move does not reload from
            // storage.
            if (!this.TryGetActiveGroup(windowHandle, out positionWrapper))
            {
                return MoveWindowResult.Empty;
            }

            var windowPosition = positionWrapper.GetPosition();
            // The group is moved by the difference between the requested point and the active
            // window's cached top-left, and the other windows follow through the active view.
            positionWrapper.Move(point - windowPosition);
            Vector correctionVector;
            var groups = this.GetGroups();
            // Snapping compares the moved group with the other groups; a returned correction moves
            // it again before any window is touched.
            if (this.TrySnap(positionWrapper, groups, out correctionVector))
            {
                positionWrapper.Move(correctionVector);
            }

            // Commit writes only the other windows; the active window is left out.
            positionWrapper.Commit();
            var position = positionWrapper.GetPosition();
            // The flag is true when the final position is not close to the requested point, for
            // instance after a snap or a screen correction.
            return new MoveWindowResult(!position.IsCloseTo(point), position);
        }

        public void Regroup(IntPtr windowHandle)
        {
            this.ExecuteStorageSynchronizationOperation(() =>
                {
                    IWindowGroup position;
                    if (!this.TryGetGroup(windowHandle, out position))
                    {
                        return;
                    }

                    // position still lists the old group's handles after removal, so both loops go
                    // over its former members.
                    this.RemoveGroup(position);
                    foreach (var handle in position.Handles)
                    {
                        var group = this._factory.Create(handle);
                        this.AddGroup(group);
                    }

                    // Handles already absorbed into a combined group are recorded, so GroupCore is
                    // not run again for them.
                    var adjustedGroups = new HashSet<IntPtr>();
                    foreach (var handle in position.Handles)
                    {
                        if (!adjustedGroups.Contains(handle))
                        {
                            var groups = this.GroupCore(handle);
                            adjustedGroups.UnionWith(groups);
                        }
                    }
                });
        }

        public void Group(IntPtr windowHandle)
        {
            this.ExecuteStorageSynchronizationOperation(() =>
                {
                    this.GroupCore(windowHandle);
                });
        }

        /// <summary>
        /// Splits the window's group into one-window groups and merges the adjacent ones. If they
        /// don't all end up in one group, the pieces are stored and nothing is returned. If they
        /// do, every other stored group adjacent to that group is absorbed into one combined group
        /// with a new id, and all of its handles are returned.
        /// </summary>
        private IEnumerable<IntPtr> GroupCore(IntPtr windowHandle)
        {
            IWindowGroup group;
            if (!this.TryGetGroup(windowHandle, out group))
            {
                return Enumerable.Empty<IntPtr>();
            }

            this.RemoveGroup(group);
            // The method group resolves to the single-handle Create, giving each window its own
            // group with a new id.
            var positions = group.Handles.Select(this._factory.Create).ToList();
            var result = this.Group(positions);
            if (result.Count != 1)
            {
                this.AddGroups(result);
                return Enumerable.Empty<IntPtr>();
            }

            // result[0] is not stored yet, so the loop below visits only the other groups.
            group = result[0];
            var allHandles = new List<IntPtr>(group.Handles);
            var adjustedGroups = new List<IWindowGroup>();
            foreach (var otherGroup in this.GetGroups())
            {
                if (this.IsAdjusted(group, otherGroup))
                {
                    adjustedGroups.Add(otherGroup);
                    allHandles.AddRange(otherGroup.Handles);
                }
            }

            adjustedGroups.ForEach(this.RemoveGroup);
            // The combined group gets a new id even when no other group was adjacent.
            var combinedGroup = this._factory.Create(allHandles);
            this.AddGroup(combinedGroup);
            return allHandles;
        }

        private void ExecuteStorageSynchronizationOperation(Action operation)
        {
            // The first pass reloads only if storage reports a change. isStorageSaved becomes true
            // when TrySaveToStorage fails, which repeats the loop with a forced reload, so the
            // operation is applied again to the latest stored state.
            var isStorageSaved = false;
            do
            {
                this.LoadFromStorage(isStorageSaved);

                operation();

                isStorageSaved = !this.TrySaveToStorage();
            }
            while (isStorageSaved);
        }

        private bool LoadFromStorage(bool forceLoad)
        {
            // Returns false without touching memory when the load is not forced and storage is
            // unchanged. Otherwise it replaces both dictionaries with groups recreated from stored
            // data and returns true. No notifications are sent, since AddGroup is not used.
            if (!forceLoad && !this._storage.IsModified)
            {
                return false;
            }

            var groups = this._storage.Load();

            lock (this._handles)
            {
                this._groups.Clear();
                this._handles.Clear();
                foreach (var group in groups)
                {
                    var windowGroup = this._factory.Create(group.Id, group.Handles);
                    foreach (var handle in windowGroup.Handles)
                    {
                        // If a handle appears in two stored groups, the later group wins in
                        // _handles.
                        this._handles[handle] = windowGroup;
                    }

                    this._groups[windowGroup.Id] = windowGroup;
                }
            }

            return true;
        }

        private bool TrySaveToStorage()
        {
            List<WindowGroupData> groups;
            // The snapshot is taken under the lock and saved outside it; TrySave's result decides
            // whether the synchronization loop repeats.
            lock (this._handles)
            {
                groups = new List<WindowGroupData>(this._groups.Count);
                foreach (var group in this._groups.Values)
                {
                    groups.Add(new WindowGroupData(group.Id, group.Handles));
                }
            }

            return this._storage.TrySave(groups);
        }

        /// <summary>
        /// The remaining windows are not kept as one group: they become one-window groups and are
        /// merged again only where adjacent, so removing a middle window can split a group in two.
        /// A window that was alone leaves nothing to add back.
        /// </summary>
        private void RemoveWindow(IntPtr windowHandle)
        {
            IWindowGroup position;
            if (this.TryGetGroup(windowHandle, out position))
            {
                this.RemoveGroup(position);
                IList<IWindowGroup> positions = new List<IWindowGroup>();
                foreach (var handle in position.Handles)
                {
                    if (handle != windowHandle)
                    {
                        var group = this._factory.Create(handle);
                        positions.Add(group);
                    }
                }

                foreach (var group in this.Group(positions))
                {
                    this.AddGroup(group);
                }
            }
        }

        private void AddGroups(IEnumerable<IWindowGroup> groups)
        {
            foreach (var group in groups)
            {
                this.AddGroup(group);
            }
        }

        private void AddGroup(IWindowGroup group)
        {
            // Existing entries for the same id or handle are overwritten. NotifyIsGroupedChanged
            // runs after the lock is released, so window messages are not sent while it is held.
            lock (this._handles)
            {
                this._groups[group.Id] = group;
                foreach (var handle in group.Handles)
                {
                    this._handles[handle] = group;
                }
            }

            group.NotifyIsGroupedChanged();
        }

        private void RemoveGroup(IWindowGroup group)
        {
            lock (this._handles)
            {
                this._groups.Remove(group.Id);
                foreach (var handle in group.Handles)
                {
                    this._handles.Remove(handle);
                }
            }
        }

        private bool TryGetActiveGroup(IntPtr windowHandle, out IWindowGroup group)
        {
            if (this.TryGetGroup(windowHandle, out group))
            {
                // Wraps the found group so that windowHandle is treated as its active window.
                group = group.GetActivePosition(windowHandle);
                return true;
            }

            return false;
        }

        private bool TryGetGroup(IntPtr windowHandle, out IWindowGroup group)
        {
            lock (this._handles)
            {
                return this._handles.TryGetValue(windowHandle, out group);
            }
        }

        private IWindowGroup[] GetGroups()
        {
            lock (this._handles)
            {
                return this._groups.Values.ToArray();
            }
        }

        /// <summary>
        /// Every group other than sourcePosition, compared by reference, becomes a target. vector
        /// starts at zero and is filled by the calculator, which also reports whether a snap
        /// applies.
        /// </summary>
        private bool TrySnap(IWindowGroup sourcePosition, IWindowGroup[] targetPositions, out Vector vector)
        {
            var targetRectangles = new List<RectangleGroup>(targetPositions.Length);
            foreach (var target in targetPositions)
            {
                if (target != sourcePosition)
                {
                    var group = new RectangleGroup(target.GetRectangles());
                    targetRectangles.Add(group);
                }
            }

            vector = new Vector(0, 0);
            var sourceRectangles = new RectangleGroup(sourcePosition.GetRectangles());
            return this._strategy.TrySnap(sourceRectangles, targetRectangles, ref vector);
        }

        private bool IsAdjusted(IWindowGroup sourcePosition, IWindowGroup targetPosition)
        {
            // A group is never adjacent to itself; otherwise the calculator decides from both
            // groups' cached rectangles.
            return sourcePosition != targetPosition &&
                this._strategy.IsAdjusted(new RectangleGroup(sourcePosition.GetRectangles()), new RectangleGroup(targetPosition.GetRectangles()));
        }

        /// <summary>
        /// Repeats TryGroup passes until one merges nothing, because a merge can make the union
        /// adjacent to a group that touched none of its parts on its own. Example: A touches C, C
        /// touches B, A doesn't touch B: pass one gives [AC, B], pass two gives [ACB], and pass
        /// three merges nothing. An empty or single-element list comes back unchanged.
        /// </summary>
        private IList<IWindowGroup> Group(IList<IWindowGroup> groups)
        {
            IList<IWindowGroup> resultCollection;
            while (this.TryGroup(groups, out resultCollection))
            {
                groups = resultCollection;
            }

            return groups;
        }

        /// <summary>
        /// One pass: each group not yet absorbed grows greedily by merging later unabsorbed groups
        /// adjacent to its current union. windowGroups marks absorbed slots and finally holds each
        /// surviving union at its outer index. Survivors keep their original order; with no merge
        /// the result is null and the method returns false.
        /// </summary>
        private bool TryGroup(IList<IWindowGroup> groups, out IList<IWindowGroup> result)
        {
            var isGrouped = false;
            var indices = new List<int>();
            var windowGroups = new IWindowGroup[groups.Count];
            for (var outerIndex = 0; outerIndex < groups.Count; outerIndex++)
            {
                if (windowGroups[outerIndex] == null)
                {
                    var current = groups[outerIndex];
                    for (var innerIndex = outerIndex + 1; innerIndex < groups.Count; innerIndex++)
                    {
                        var isMerged = windowGroups[innerIndex] != null;
                        var candidate = groups[innerIndex];
                        if (!isMerged && this.IsAdjusted(current, candidate))
                        {
                            var mergedHandles = new List<IntPtr>(current.Handles);
                            mergedHandles.AddRange(candidate.Handles);
                            var merged = this._factory.Create(mergedHandles);
                            // The union stored at innerIndex only marks that slot as absorbed; the
                            // final union is stored at outerIndex.
                            windowGroups[innerIndex] = merged;
                            current = merged;
                            isGrouped = true;
                        }
                    }

                    indices.Add(outerIndex);
                    windowGroups[outerIndex] = current;
                }
            }

            if (!isGrouped)
            {
                result = null;
                return false;
            }

            result = new IWindowGroup[indices.Count];
            for (var index = 0; index < indices.Count; index++)
            {
                var sourceIndex = indices[index];                
                result[index] = windowGroups[sourceIndex];
            }

            return true;
        }
    }
}
