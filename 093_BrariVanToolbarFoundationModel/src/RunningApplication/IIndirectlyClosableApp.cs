namespace BrariVan.Toolbar.Foundation.Model.RunningApplication
{
    /// <summary>
    /// A running application whose closing the toolbar learns of from its process rather than
    /// causes itself.
    /// </summary>
    public interface IIndirectlyClosableApp
    {
    }
}
