/*
 * Builds a split docking area: one child slot per segment, where each split point gives the share
 * of a segment and the last segment gets whatever space remains. Take hands out a
 * ScreenPartsHolderBuilder whose parent is this builder, so content built inside a slot can climb
 * back here and take the next slot. BuildInternal requires every slot to be filled. It builds each
 * child, gives it a fresh id and a proportional size, and wraps the results in a DockingAreaDto.
 * Up returns the holder that created the split.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace GarlaTro.Magneto.RemoteTabs.Contracts.FluentAPI
{
    public class MultiDockBuilder<TContainer> : INestedBuilder<ScreenPartsHolderBuilder<TContainer>>
        where TContainer : INestedBuilder
    {
        private readonly Orientation _splitsOrientation;
        private readonly ScreenPartsHolderBuilder<TContainer> _parent;
        /// <summary>
        /// One slot per segment: n split points give n + 1 slots, indexed from zero.
        /// </summary>
        private readonly ScreenPartsHolderBuilder<MultiDockBuilder<TContainer>>[] _parts;
        private readonly double[] _splitPoints;

        public MultiDockBuilder(ScreenPartsHolderBuilder<TContainer> parent, double[] splitPoints, Orientation splitsOrientation)
        {
            _parent = parent;
            _splitPoints = splitPoints;
            _splitsOrientation = splitsOrientation;
            _parts = new ScreenPartsHolderBuilder<MultiDockBuilder<TContainer>>[splitPoints.Length + 1];
        }

        public ScreenPartsHolderBuilder<MultiDockBuilder<TContainer>> Take(int nth)
        {
            // Each slot can be taken only once; an index outside the array fails on the array
            // access itself.
            if (_parts[nth] != null)
            {
                throw new InvalidOperationException($"{nameof(MultiDockBuilder<TContainer>)} already has content at index {nth}");
            }

            var holder = new ScreenPartsHolderBuilder<MultiDockBuilder<TContainer>>(this);
            _parts[nth] = holder;
            return holder;
        }

        internal DockingAreaDto BuildInternal()
        {
            // A slot that was never taken has no content to build, so every index from 0 to
            // splitPoints.Length must have been taken first.
            if (_parts.Any(p => p == null))
            {
                throw new InvalidOperationException("All requested dockables should be initialized, but some of them not");
            }

            double freeSpace = 1.0;
            var result = new DockableDto[_parts.Length];
            for (int i = 0; i < _parts.Length; i++)
            {
                var part = _parts[i];
                var isLastPart = i == _parts.Length - 1;
                // Split points are segment shares, not cumulative positions; for {0.3, 0.5} the
                // segments get 0.3, 0.5 and then 1.0 - 0.8 = 0.2.
                var occupation = isLastPart ? freeSpace : _splitPoints[i];
                // A horizontal split stacks segments along the height, so width stays 1.0; a
                // vertical split divides the width instead.
                var size = _splitsOrientation == Orientation.Horizontal 
                    ? new System.Windows.Size(1.0, occupation) 
                    : new System.Windows.Size(occupation, 1.0);
                var builtDock = part.BuildInternal();
                // Replaces any id the child's own build assigned with a new key.
                builtDock.DockableId = UiKey.Create();
                builtDock.ProportionalSize = size;
                freeSpace -= occupation;
                result[i] = builtDock;
            }

            return new DockingAreaDto
            {
                DockableId = UiKey.Create(),
                SplitsOrientation = _splitsOrientation,
                Dockables = result
            };
        }

        public ScreenPartsHolderBuilder<TContainer> Up() => _parent;

        INestedBuilder INestedBuilder.Parent() => Up();
    }
}
