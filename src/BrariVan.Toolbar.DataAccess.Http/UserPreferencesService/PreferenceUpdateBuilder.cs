/*
 * Turns a key, raw JSON text and a timestamp into a PreferenceUpdate, keeping both the parsed
 * token and a normalized text copy of it.
 */
using System;
using BrariVan.Toolbar.DataAccess.UserPreferencesService;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BrariVan.Toolbar.DataAccess.Http.UserPreferencesService
{
    public class PreferenceUpdateBuilder : IPreferenceUpdateBuilder
    {
        public IPreferenceUpdate Build(string key, string data, DateTimeOffset timestamp)
        {
            // Invalid JSON throws here, before any update object exists.
            var parsedData = JToken.Parse(data);
            // Re-serializing the parsed token gives compact text without indentation, so `{ "a" :
            // 1 }` is stored as `{"a":1}`. `IsRemoved` is left false.
            var storedData = JsonConvert.SerializeObject(parsedData);

            return new PreferenceUpdate
            {
                Key = key,
                Data = storedData,
                ParsedData = parsedData,
                Timestamp = timestamp
            };
        }
    }
}
