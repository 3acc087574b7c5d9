/*
 * Turns the allowed and skipped placement lists into an ordered list of single placements, then,
 * for a target, keeps the candidate locations whose content rectangle fits inside the working area
 * of the target's screen. Candidates come from AllSpeechBubbleLocations relative to the target and
 * are shifted onto the screen only for the fit test; SelectLocation picks from the unshifted ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using BrariVan.Toolbar.Foundation.UI.ScreenManagement;

namespace BrariVan.Toolbar.Foundation.UI.Framework.SpeechBubble
{
	internal partial class SpeechBubbleLocator
	{
		internal SpeechBubblePlacement[] Placements { get; private set; }

		/// <summary>
		/// Groups in either list are expanded to single placements. Use positions come first, in
		/// the order given; unless the skip list covers TheRest, every other unskipped placement
		/// follows in enum order. Overlapping lists or an empty result throw
		/// InvalidOperationException.
		/// </summary>
		internal SpeechBubbleLocator(SpeechBubblePlacement[] usePositions = null, SpeechBubblePlacement[] skipPositions = null)
		{
			usePositions = Normalize(usePositions ?? new SpeechBubblePlacement[0]).ToArray();
			skipPositions = ExtractGroups(skipPositions ?? new SpeechBubblePlacement[0]).ToArray();
			if (usePositions.Intersect(skipPositions).Any())
			{
				throw new InvalidOperationException("usePositions should not intersect skipPositions");
			}
			if (skipPositions.Contains(SpeechBubblePlacement.TheRest))
			{
				Placements = usePositions;
			}
			else
			{
				IEnumerable<SpeechBubblePlacement> allPositionsExceptSkip = EnumerateAllPositions().Except(skipPositions);
				Placements = usePositions.Union(allPositionsExceptSkip).Except(new SpeechBubblePlacement[1] { SpeechBubblePlacement.TheRest }).ToArray();
			}
			if (Placements.Length == 0)
			{
				throw new InvalidOperationException("Skipping of all positions is forbidden");
			}
		}

		internal SpeechBubbleLocation GetLocation(Size contentSize, Rect target, Point targetOffset, ArrowDrawing arrowDrawing)
		{
			IScreen targetScreen = Screen.FromPoint(target.Location);
			// The target's size is scaled by its screen's DPI so that the centre point, in screen
			// pixels, picks the screen whose working area bounds the search.
			IScreen locationScreen = GetLocationScreen(new Rect(target.Location, new Size(target.Width * targetScreen.DpiX / 96.0, target.Height * targetScreen.DpiY / 96.0)));
			Rect screenRect = locationScreen.ConvertRectWithDpi(locationScreen.WorkingArea);
			SpeechBubbleLocation[] source = AllSpeechBubbleLocations.GetAll(contentSize, target.Size, arrowDrawing).ToArray();
			IEnumerable<SpeechBubbleLocation> iencLocationsInDips = source.Select((SpeechBubbleLocation location) => Shift(location, new Vector(targetOffset.X, targetOffset.Y)));
			// The target position is turned from pixels into DIPs, e.g. X = 300 at 144 DPI gives
			// 200.
			Vector offset = new Vector(target.X / targetScreen.DpiX * 96.0, target.Y / targetScreen.DpiY * 96.0);
			// Shifted copies are joined back to the originals by placement, so the fit test uses
			// screen coordinates while the returned locations stay relative to the target; only
			// the content size is tested, not the arrow.
			IEnumerable<SpeechBubbleLocation> iencAllBubbles = iencLocationsInDips.Select((SpeechBubbleLocation location) => Shift(location, offset)).Join(source, (SpeechBubbleLocation onScreen) => onScreen.Placement, (SpeechBubbleLocation location) => location.Placement, (SpeechBubbleLocation onScreen, SpeechBubbleLocation location) => new
			{
				onScreen = onScreen,
				location = location
			})
				.Where(a => screenRect.Contains(new Rect(a.onScreen.Coordinate, contentSize)))
				.Select(a => a.location);
			return SelectLocation(source, iencAllBubbles);
		}

		private static IScreen GetLocationScreen(Rect rectangle)
		{
			return Screen.FromPoint(new Point(rectangle.X + rectangle.Width / 2.0, rectangle.Y + rectangle.Height / 2.0));
		}

		private static IEnumerable<SpeechBubblePlacement> EnumerateAllPositions()
		{
			return Enum.GetValues(typeof(SpeechBubblePlacement)).Cast<SpeechBubblePlacement>().Except(new SpeechBubblePlacement[3]
			{
				SpeechBubblePlacement.Corners,
				SpeechBubblePlacement.Edges,
				SpeechBubblePlacement.Middles
			});
		}

		private static IEnumerable<SpeechBubblePlacement> ExtractGroups(IEnumerable<SpeechBubblePlacement> positions)
		{
			// A position is kept when some listed value has all its bits, so a group expands to
			// its members, in enum order and without duplicates.
			return EnumerateAllPositions().Where((SpeechBubblePlacement position) => positions.Any((SpeechBubblePlacement value) => value.HasFlag(position)));
		}

		/// <summary>
		/// Each expanded position is ordered by the first list entry that contains it, and the
		/// stable sort keeps enum order inside a group, e.g. [LeftMiddle, Corners] gives LeftMiddle
		/// and then the corners.
		/// </summary>
		private static IEnumerable<SpeechBubblePlacement> Normalize(SpeechBubblePlacement[] positions)
		{
			var indexes = positions.Select((SpeechBubblePlacement positionOrGroup, int index) => new { positionOrGroup, index }).ToArray();
			return from position in ExtractGroups(positions)
				orderby indexes.First(pair => pair.positionOrGroup.HasFlag(position)).index
				select position;
		}

		/// <summary>
		/// Returns a new location and leaves the input unchanged.
		/// </summary>
		private static SpeechBubbleLocation Shift(SpeechBubbleLocation location, Vector offset)
		{
			return new SpeechBubbleLocation
			{
				Placement = location.Placement,
				Coordinate = location.Coordinate + new Vector(offset.X, offset.Y)
			};
		}
	}
}
