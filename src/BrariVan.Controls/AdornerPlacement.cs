namespace BrariVan.Controls
{
    /// <summary>
    /// Where a FrameworkElementAdorner places its child relative to the adorned element: centred
    /// on it, or outside one of its sides or corners.
    /// </summary>
    public enum AdornerPlacement
    {
        Inside,
        CenterCenter,
        LeftTopOutside,
        LeftCenterOutside,
        LeftBottomOutside,
        CenterTopOutside,
        CenterBottomOutside,
        RightTopOutside,
        RightCenterOutside,
        RightBottomOutside
    }
}
