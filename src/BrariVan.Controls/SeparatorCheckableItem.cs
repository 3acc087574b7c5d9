namespace BrariVan.Controls
{
    /// <summary>
    /// A separator line in a checkable list; it is never checked and the list operations skip it.
    /// </summary>
    public sealed class SeparatorCheckableItem : CheckableItem
    {
        public SeparatorCheckableItem()
            : base(string.Empty, false)
        {
        }
    }
}
