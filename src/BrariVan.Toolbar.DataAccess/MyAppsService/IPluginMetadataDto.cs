namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    /// <summary>
    /// Plugin metadata. Data is a raw string whose meaning depends on Type.
    /// </summary>
    public interface IPluginMetadataDto
    {
        string Id { get; }
        string Type { get; }
        string Data { get; }
    }
}
