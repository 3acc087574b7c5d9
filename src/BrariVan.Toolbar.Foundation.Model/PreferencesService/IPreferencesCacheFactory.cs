namespace BrariVan.Toolbar.Foundation.Model.PreferencesService;

/// <summary>
/// Creates a new preferences cache.
/// </summary>
public interface IPreferencesCacheFactory
{
    IPreferencesCache Create();
}
