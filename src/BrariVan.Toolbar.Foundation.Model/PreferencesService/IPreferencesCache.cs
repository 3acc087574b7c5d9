/*
 * Local cache of preferences. It tracks pending updates, merges or rebuilds from a JObject with a
 * timestamp and entity tag, reads values by key, and can be marked unavailable.
 */
using BrariVan.Toolbar.DataAccess.UserPreferencesService;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.PreferencesService;

public interface IPreferencesCache
{
    /// <summary>
    /// Initialized is a Task, so callers can await it before reading.
    /// </summary>
    Task Initialized { get; }
    DateTimeOffset? Timestamp { get; }
    string EntityTag { get; }
    bool IsUnavailable { get; }

    void AddUpdate(IPreferenceUpdate update);
    IPreferenceUpdate[] GetAllUpdates();
    void Merge(JObject data, DateTimeOffset? timestamp, string entityTag);
    void Recreate(JObject data, DateTimeOffset? timestamp, string entityTag);
    string GetData(string key);
    void SetUnavailable();
    IPreferenceUpdate[] ApplyLocalUpdates();

    void TryRemoveUpdate(IPreferenceUpdate localUpdate);
    JObject FullState { get; }
}
