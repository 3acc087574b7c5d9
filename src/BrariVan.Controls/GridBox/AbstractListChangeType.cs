/*
 * Lists the kinds of list change that the grid box code tells apart.
 */
namespace BrariVan.Controls.GridBox
{
    internal enum AbstractListChangeType
    {
        Initialize,
        Insert,
        Remove,
        Replace,
        Move,
        Update,
        Reset
    }
}
