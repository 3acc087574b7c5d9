namespace BrariVan.Toolbar.Foundation.ToolbarContext
{
    /// <summary>
    /// The context with both its read and its write side; the Foundation module registers one
    /// ToolbarContext under IToolbarContext, IToolbarContextWriter and this.
    /// </summary>
    public interface IWritableToolbarContext : IToolbarContext, IToolbarContextWriter
    {
    }
}
