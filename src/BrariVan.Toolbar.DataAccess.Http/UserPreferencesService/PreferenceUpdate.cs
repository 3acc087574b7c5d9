/*
 * Mutable record of one pending preference change. PreferenceUpdateBuilder creates it, and
 * PreferencesCacheRepository saves and reloads arrays of it as JSON.
 */
using System;
using BrariVan.Toolbar.DataAccess.UserPreferencesService;
using Newtonsoft.Json.Linq;

namespace BrariVan.Toolbar.DataAccess.Http.UserPreferencesService
{
    public class PreferenceUpdate : IPreferenceUpdate
    {
        public string Key { get; set; }

        public string Data { get; set; }

        public JToken ParsedData { get; set; }

        public DateTimeOffset Timestamp { get; set; }

        public bool IsRemoved { get; set; }
    }
}
