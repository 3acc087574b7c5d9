/*
 * Holds one candidate bubble position: its placement and its top-left coordinate.
 */
using System.Windows;

namespace BrariVan.Toolbar.Foundation.UI.Framework.SpeechBubble
{
	internal class SpeechBubbleLocation
	{
		internal SpeechBubblePlacement Placement { get; set; }

		internal Point Coordinate { get; set; }
	}
}
