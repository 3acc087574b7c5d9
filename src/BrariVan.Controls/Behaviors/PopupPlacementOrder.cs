namespace BrariVan.Controls.Behaviors
{
    /// <summary>
    /// The order in which PopupPlacer tries the sides of the target; the first side with room
    /// wins. The default tries right first.
    /// </summary>
    public enum PopupPlacementOrder
    {
        RightTopBottomLeft,
        BottomRightTopLeft
    }
}
