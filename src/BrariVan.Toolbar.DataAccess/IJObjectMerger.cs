/*
 * Merges Json.NET tokens and objects, reads a value by key, and applies a preference update to an
 * object.
 */
using BrariVan.Toolbar.DataAccess.UserPreferencesService;
using Newtonsoft.Json.Linq;

namespace BrariVan.Toolbar.DataAccess
{
    public interface IJObjectMerger
    {
        JToken Merge(JToken original, JToken update);

        JObject Merge(JObject original, JToken update);

        string GetValueByKey(JObject original, string key);

        void ApplyUpdate(JObject original, IPreferenceUpdate update);
    }
}
