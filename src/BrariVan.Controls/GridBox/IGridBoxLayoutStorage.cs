namespace BrariVan.Controls.GridBox
{
    /// <summary>
    /// Keeps a grid box's layout for its owner grid, which attaches itself once its template is
    /// applied.
    /// </summary>
    public interface IGridBoxLayoutStorage
    {
        GridBox Owner { get; }

        void SetOwnerGrid(GridBox owner);
    }
}
