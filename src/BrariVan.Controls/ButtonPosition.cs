namespace BrariVan.Controls
{
    /// <summary>
    /// A button's place within a button group, which its style uses to round the outer corners
    /// only. NotSet is the value of a button outside any group; no style in this code sets another.
    /// </summary>
    public enum AutobahnButtonPosition
    {
        NotSet
    }
}
