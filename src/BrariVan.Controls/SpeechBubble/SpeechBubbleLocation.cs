/*
 * Pairs a bubble placement with the top-left coordinate the locator computed for it.
 */
using System.Windows;
using BrariVan.Toolbar.Foundation.UI.Framework.SpeechBubble;

namespace BrariVan.Controls.SpeechBubble
{
    class SpeechBubbleLocation
    {
        internal SpeechBubblePlacement Placement { get; set; }
        internal Point Coordinate { get; set; }
    }
}
