namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    /// <summary>
    /// Plugin, referred to by its app key.
    /// </summary>
    public interface IPluginDto
    {
        string AppKey { get; }
    }
}
