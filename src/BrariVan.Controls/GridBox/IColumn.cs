namespace BrariVan.Controls.GridBox
{
    /// <summary>
    /// A grid column as the sort bookkeeping sees it: the path of the member it sorts by.
    /// </summary>
    internal interface IColumn
    {
        string SortMemberPath { get; }
    }
}
