/*
 * Immutable result of loading a preference snapshot. PreferencesCacheRepository builds it from
 * stored data, timestamp and entity tag; the timestamp and tag may be null.
 */
using System;
using BrariVan.Toolbar.DataAccess.UserPreferencesService;
using Newtonsoft.Json.Linq;

namespace BrariVan.Toolbar.DataAccess.Http.UserPreferencesService
{
    public class PreferencesDiff : IPreferencesDiff
    {
        public PreferencesDiff(JObject data, DateTimeOffset? timestamp, string entityTag)
        {
            Data = data;
            Timestamp = timestamp;
            EntityTag = entityTag;
        }

        public JObject Data { get; private set; }

        public DateTimeOffset? Timestamp { get; private set; }

        public string EntityTag { get; private set; }
    }
}
