namespace BrariVan.Controls.GridBox
{
    /// <summary>
    /// A column filter: says whether a row passes it.
    /// </summary>
    public interface IFilter
    {
        bool Match(object row);
    }
}
