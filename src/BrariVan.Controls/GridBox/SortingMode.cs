namespace BrariVan.Controls.GridBox
{
    /// <summary>
    /// Auto: the grid sorts its rows itself. Manual: the sorting is only published for the host
    /// to apply.
    /// </summary>
    public enum SortingMode
    {
        Auto,
        Manual
    }
}
