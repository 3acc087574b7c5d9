/*
 * Preference access on top of the lifecycle contract: async string and typed reads and writes by
 * key, change and validation events, and archiving of the current state.
 */
using BrariVan.Toolbar.DataAccess.UserPreferencesService;
using BrariVan.Toolbar.WebBrowsers.Contracts;
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.PreferencesService;

public interface IPreferencesManager : IPreferencesManagerLifecycle
{
    public bool IsAvailable { get; }
    Task<string> Get(string key);

    Task Set(string key, string value, bool raiseEventOnChange = false);

    /// <summary>
    /// defaultValue is default(T) when omitted.
    /// </summary>
    Task<T> GetValueAsync<T>(string key, T defaultValue = default);

    Task WriteValueAsync<T>(string key, T value);

    event Action<PreferenceUpdateDto> PreferenceUpdated;        

    event Action<string> OnValidationError;
    Task ArchiveCurrentStateAsync(string suffix);
}
