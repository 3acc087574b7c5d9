/*
 * Preference data as a JSON object, with a nullable timestamp and an entity tag.
 */
using System;
using Newtonsoft.Json.Linq;

namespace BrariVan.Toolbar.DataAccess.UserPreferencesService
{
    public interface IPreferencesDiff
    {
        JObject Data { get; }
        DateTimeOffset? Timestamp { get; }
        string EntityTag { get; }
    }
}
