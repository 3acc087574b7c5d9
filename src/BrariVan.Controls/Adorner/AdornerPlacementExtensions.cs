/*
 * Classifies an AdornerPlacement value into horizontal bands (left, horizontal center, right) and
 * vertical bands (top, vertical center, bottom) by comparing it against fixed sets of enum
 * members. The "Outside" center checks exclude CenterCenter, while the plain center checks include
 * it plus their Outside variants. Any value not listed in a set yields false from that method.
 */
namespace BrariVan.Controls.Adorner
{
	internal static class AdornerPlacementExtensions
	{
		public static bool IsPlacedOnHorizontalCenter(this AdornerPlacement placement)
		{
			// CenterCenter is in both center sets. The horizontal set is CenterCenter,
			// CenterTopOutside and CenterBottomOutside. The vertical set is CenterCenter,
			// LeftCenterOutside and RightCenterOutside. So CenterCenter is the one value shown
			// here for which both IsPlacedOnHorizontalCenter and IsPlacedOnVerticalCenter return
			// true.
			return AdornerPlacement.CenterCenter == placement || placement.IsPlacedOnHorizontalCenterOutside();
		}

		public static bool IsPlacedOnHorizontalCenterOutside(this AdornerPlacement placement)
		{
			return placement == AdornerPlacement.CenterTopOutside || placement == AdornerPlacement.CenterBottomOutside;
		}

		public static bool IsPlacedOnLeft(this AdornerPlacement placement)
		{
			return placement == AdornerPlacement.LeftBottomOutside || placement == AdornerPlacement.LeftCenterOutside || placement == AdornerPlacement.LeftTopOutside;
		}

		public static bool IsPlacedOnRight(this AdornerPlacement placement)
		{
			return placement == AdornerPlacement.RightBottomOutside || placement == AdornerPlacement.RightCenterOutside || placement == AdornerPlacement.RightTopOutside;
		}

		public static bool IsPlacedOnVerticalCenter(this AdornerPlacement placement)
		{
			return AdornerPlacement.CenterCenter == placement || placement.IsPlacedOnVerticalCenterOutside();
		}

		public static bool IsPlacedOnVerticalCenterOutside(this AdornerPlacement placement)
		{
			return placement == AdornerPlacement.LeftCenterOutside || placement == AdornerPlacement.RightCenterOutside;
		}

		public static bool IsPlacedOnTop(this AdornerPlacement placement)
		{
			return placement == AdornerPlacement.LeftTopOutside || placement == AdornerPlacement.CenterTopOutside || placement == AdornerPlacement.RightTopOutside;
		}

		public static bool IsPlacedOnBottom(this AdornerPlacement placement)
		{
			return placement == AdornerPlacement.LeftBottomOutside || placement == AdornerPlacement.CenterBottomOutside || placement == AdornerPlacement.RightBottomOutside;
		}
	}
}
