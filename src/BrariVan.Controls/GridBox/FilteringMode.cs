namespace BrariVan.Controls.GridBox
{
    /// <summary>
    /// Auto: the grid filters its rows itself. Manual: the filter is only published for the host
    /// to apply.
    /// </summary>
    public enum FilteringMode
    {
        Auto,
        Manual
    }
}
