/*
 * Chooses where a speech bubble goes relative to its target, using an ordered list of allowed
 * placements. The constructor expands placement groups, applies the skip list and fixes the
 * priority order in Placements. GetLocation then shifts each candidate location into screen
 * coordinates and keeps those whose scaled content fits the working area of the target's screen.
 * It returns the highest-priority location that fits, or null if none does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using BrariVan.Common;
using BrariVan.Common.Helpers.Internal;
using GarlaTro.UI.Utility;
using BrariVan.Toolbar.Foundation.UI.Framework.SpeechBubble;

namespace BrariVan.Controls.SpeechBubble
{
    class SpeechBubbleLocator
    {
        /// <summary>
        /// Use positions keep the caller's order after their groups are expanded, and skip
        /// positions are expanded too. Unless TheRest is skipped, every other non-group placement
        /// is appended after the use positions as a fallback, in enum order, and TheRest itself is
        /// dropped. With nothing given, every placement except the groups and TheRest remains.
        /// </summary>
        internal SpeechBubbleLocator(SpeechBubblePlacement[] usePositions = null, SpeechBubblePlacement[] skipPositions = null)
        {
            usePositions = Normalize(usePositions ?? new SpeechBubblePlacement[0]).ToArray();
            skipPositions = ExtractGroups(skipPositions ?? new SpeechBubblePlacement[0]).ToArray();

            Guard.IsFalse(usePositions.Intersect(skipPositions).Any(), () => "usePositions should not intersect skipPositions");

            if (skipPositions.Contains(SpeechBubblePlacement.TheRest))
            {
                Placements = usePositions;
            }
            else
            {
                var otherSkipPositions = EnumerateAllPositions().Except(skipPositions.AsEnumerable());
                Placements = usePositions.Union(otherSkipPositions).Except(new[] { SpeechBubblePlacement.TheRest }.AsEnumerable()).ToArray();
            }

            // An empty result is rejected, for example when TheRest is skipped and no use
            // positions are given.
            Guard.IsTrue(Placements.Length != 0, () => "Skipping of all positions is forbidden");
        }

        internal SpeechBubblePlacement[] Placements { get; private set; }

        /// <summary>
        /// Returned coordinates are relative to the target, in layout units; target.Location is
        /// expected in screen pixels and target.Size in layout units.
        /// </summary>
        internal SpeechBubbleLocation GetLocation(Size contentSize, Rect target, Point targetOffset, ArrowDrawing arrowDrawing, double scaleX = 1.0, double scaleY = 1.0)
        {
            var targetScreen = Screen.FromPoint(target.Location);
            // The target's screen is picked by its centre, after its size is converted to pixels.
            var onTargetScreen = GetLocationScreen(new Rect(target.Location, new Size(target.Width * targetScreen.DpiX / 96d, target.Height * targetScreen.DpiY / 96d)));
            var screenRect = onTargetScreen.ConvertRectWithDpi(onTargetScreen.WorkingArea);
            var allLocations = AllSpeechBubbleLocations.GetAll(contentSize, target.Size, arrowDrawing).ToArray();
            var locationsOnTargetScreen = allLocations.Select(location => Shift(location, new Vector(targetOffset.X, targetOffset.Y)));
            // The target position in 96-DPI units: X 1500 px on a 144-DPI screen gives 1000.
            var screenOffset = new Vector(target.X / targetScreen.DpiX * 96d, target.Y / targetScreen.DpiY * 96d);
            var locationsOnScreen = locationsOnTargetScreen.Select(location => {
                var scaledPoint = new Point(location.Coordinate.X * scaleX, location.Coordinate.Y * scaleY);
                var scaledLocation = new SpeechBubbleLocation { Coordinate = scaledPoint, Placement = location.Placement };
                return Shift(scaledLocation, screenOffset);
            });
            var scaledContentSize = new Size(contentSize.Width * scaleX, contentSize.Height * scaleY);
            // The join by placement lets the fit test use screen coordinates while the result
            // keeps the coordinates relative to the target. A placement passes only if its scaled
            // content rectangle lies entirely inside the working area.
            var locationsFittingScreen = locationsOnScreen.Join(allLocations, onScreen => onScreen.Placement, location => location.Placement, (onScreen, location) => new {onScreen, location})
                .Where(a => screenRect.Contains(new Rect(a.onScreen.Coordinate, scaledContentSize)))
                .Select(a => a.location);

            // Candidates are ordered by Placements, so the earliest allowed placement that fits
            // wins.
            return SelectLocation(Placements.SelectMany(placement => allLocations.Where(location => location.Placement == placement)), locationsFittingScreen.Where(location => Placements.Contains(location.Placement)));
        }

        static Screen GetLocationScreen(Rect rectangle)
        {
            return Screen.FromPoint(new Point(rectangle.X + rectangle.Width / 2, rectangle.Y + rectangle.Height / 2));
        }

        static IEnumerable<SpeechBubblePlacement> EnumerateAllPositions()
        {
            // Every enum value except the three group values Corners, Edges and Middles.
            return EnumValuesGetterAssistant<Enum>.GetAll<SpeechBubblePlacement>().Except(new[] { SpeechBubblePlacement.Corners, SpeechBubblePlacement.Edges, SpeechBubblePlacement.Middles }.AsEnumerable());
        }

        static IEnumerable<SpeechBubblePlacement> ExtractGroups(IEnumerable<SpeechBubblePlacement> positions)
        {
            // Expands groups into the individual positions whose bits any given value includes, in
            // enum order.
            return EnumerateAllPositions().Where(position => positions.Any(value => value.HasFlag(position)));
        }

        static IEnumerable<SpeechBubblePlacement> Normalize(SpeechBubblePlacement[] positions)
        {
            var indexes = positions.Select((positionOrGroup, index) => Tuple.Create(positionOrGroup, index)).ToArray();
            // Orders the expanded positions by the first input entry that contains each one. For
            // [X, G], where group G contains X, X comes first, followed by G's other members in
            // enum order.
            return ExtractGroups(positions).OrderBy(position => indexes.First(pair => pair.Item1.HasFlag(position)).Item2);
        }

        static SpeechBubbleLocation SelectLocation(IEnumerable<SpeechBubbleLocation> locations, IEnumerable<SpeechBubbleLocation> filteredLocations)
        {
            // Intersect keeps the order of the priority list, so the first common placement is the
            // best one that fits; when nothing fits, the final FirstOrDefault returns null.
            var selectedPlacement = locations.Select(location => location.Placement)
                .Intersect(filteredLocations.Select(location => location.Placement))
                .FirstOrDefault();

            return filteredLocations.FirstOrDefault(location => selectedPlacement == location.Placement);
        }

        /// <summary>
        /// Returns a new location and leaves the input unchanged.
        /// </summary>
        static SpeechBubbleLocation Shift(SpeechBubbleLocation location, Vector offset)
        {
            return new SpeechBubbleLocation
            {
                Placement = location.Placement,
                Coordinate = location.Coordinate + new Vector(offset.X, offset.Y)
            };
        }
    }
}
