/*
 * One preference change: a key, its raw data and parsed JSON token, a timestamp, and a settable
 * removed flag.
 */
using System;
using Newtonsoft.Json.Linq;

namespace BrariVan.Toolbar.DataAccess.UserPreferencesService
{
    public interface IPreferenceUpdate
    {
        string Key { get; }
        string Data { get; }
        JToken ParsedData { get; }
        DateTimeOffset Timestamp { get; }
        bool IsRemoved { get; set; }
    }
}
