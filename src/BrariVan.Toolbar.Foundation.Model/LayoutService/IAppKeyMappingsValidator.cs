/*
 * Validates app-key mapping JSON for a key and returns a string result.
 */
namespace BrariVan.Toolbar.Foundation.Model.LayoutService
{
    public interface IAppKeyMappingsValidator
    {
        string Validate(string key, string json);
    }
}
