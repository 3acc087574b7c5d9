/*
 * Lists the positions a speech bubble can take. Each named position is a distinct power of two, so
 * values can be combined with bitwise OR and tested with AND. The group members below are masks
 * built from these bits.
 */
namespace BrariVan.Toolbar.Foundation.UI.Framework.SpeechBubble
{
    public enum SpeechBubblePlacement
    {
        /// <summary>
        /// The bits start at 1 &lt;&lt; 1 = 2, so the values 0 and 1 name no placement.
        /// </summary>
        BottomRightCorner = 1 << 1,
        BottomRight = 1 << 2,
        BottomMiddle = 1 << 3,
        BottomLeft = 1 << 4,
        BottomLeftCorner = 1 << 5,
        LeftBottom = 1 << 6,
        LeftMiddle = 1 << 7,
        LeftTop = 1 << 8,
        TopLeftCorner = 1 << 9,
        TopLeft = 1 << 10,
        TopMiddle = 1 << 11,
        TopRight = 1 << 12,
        TopRightCorner = 1 << 13,
        RightTop = 1 << 14,
        RightMiddle = 1 << 15,
        RightBottom = 1 << 16,
        /// <summary>
        /// Corners is 2 | 32 | 512 | 8192 = 8738. TheRest (1 &lt;&lt; 17 = 131072) belongs to none
        /// of the three groups.
        /// </summary>
        Corners = BottomRightCorner | BottomLeftCorner | TopRightCorner | TopLeftCorner,
        Middles = BottomMiddle | LeftMiddle | TopMiddle | RightMiddle,
        Edges = BottomRight | BottomLeft | LeftBottom | LeftTop | TopLeft | TopRight | RightTop | RightBottom,
        TheRest = 1 << 17
    }
}
