/*
 * Reads and edits nested JSON documents addressed by slash- or backslash-separated key paths. One
 * method merges two objects recursively into a new copy; another writes a single preference update
 * in place. Both path-based methods split the key into a queue of segments and walk it from the
 * outermost property inward. After each in-place update, properties holding null or an empty
 * object are pruned from the whole document. A personal feature flag decides whether nulls in an
 * update overwrite existing values.
 */
using System;
using System.Linq;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.UserPreferencesService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BrariVan.Toolbar.DataAccess.Http.Serialization
{
    internal class JObjectMerger : IJObjectMerger
    {
        private static readonly ILog Log = LogManager.GetLogger<JObjectMerger>();

        private readonly IPersonalFeatureFlagManager _personalFeatureFlagManager;

        public JObjectMerger(IPersonalFeatureFlagManager personalFeatureFlagManager)
        {
            _personalFeatureFlagManager = personalFeatureFlagManager;
        }

        /// <summary>
        /// A non-object original is not merged: the update is returned as it is, even when it is
        /// null.
        /// </summary>
        public JToken Merge(JToken original, JToken update)
        {
            if (!(original is JObject originalO))
                return update;
            return Merge(originalO, update);
        }

        public JObject Merge(JObject original, JToken update)
        {
            // The original is cloned, so the caller's object is never modified and every edit
            // below lands on the copy.
            var result = (JObject)original.DeepClone();
            if (update == null)
                return result;

            // These properties come from the clone, so assigning Value in the loop below changes
            // the result directly.
            var originalProperties = result.Children<JProperty>().ToArray();
            var updateProperties = update.Children<JProperty>().ToArray();

            // Update properties whose names already exist in the original; every other update
            // property is appended as-is.
            var propertiesToUpdate = updateProperties
                .Join(
                    originalProperties,
                    x => x.Name,
                    x => x.Name,
                    (upd, val) => upd)
                .ToArray();

            foreach (var property in updateProperties.Except(propertiesToUpdate))
                result.Add(property.Name, property.Value);

            foreach (var property in propertiesToUpdate)
            {
                var valueProperty = originalProperties.First(x => x.Name == property.Name);
                // Only object-to-object pairs recurse, so {a:{x:1,y:2}} merged with {a:{y:3}}
                // gives {a:{x:1,y:3}}, while an array or scalar replaces the old value.
                if (property.Value is JObject && valueProperty.Value is JObject)
                {
                    valueProperty.Value = Merge((JObject)valueProperty.Value, property.Value);
                }
                else
                {
                    valueProperty.Value = property.Value;
                }
            }
            return result;
        }

        public string GetValueByKey(JObject original, string key)
        {
            var keys = SplitKey(key);

            JToken o = original;
            while (keys.Count > 0)
            {
                string currentKey = keys.Dequeue();
                // The walk stops with null as soon as a segment is missing or the current token is
                // not an object, so "a/b" on {a:5} returns null.
                if (!(o is JObject joTemp) || !joTemp.TryGetValue(currentKey, out o))
                    return null;
            }
            return o?.ToString(Formatting.Indented);
        }

        public void ApplyUpdate(JObject original, IPreferenceUpdate update)
        {
            var keys = SplitKey(update.Key);

            var currentObject = original;
            // Every segment except the last is walked, creating a missing object or replacing a
            // non-object value with a new empty object, so "a/b" on {a:5} turns a into {} before b
            // is set.
            while (keys.Count > 1)
            {
                var propertyName = keys.Dequeue();
                var subObject = currentObject.Children<JProperty>().FirstOrDefault(x => x.Name == propertyName);
                if (subObject == null)
                {
                    var emptyObject = new JObject();
                    currentObject.Add(propertyName, emptyObject);
                    currentObject = emptyObject;
                }
                else
                {
                    if (subObject.Value is JObject joTemp)
                    {
                        currentObject = joTemp;
                    }
                    else
                    {
                        var newObject = new JObject();
                        subObject.Value = newObject;
                        currentObject = newObject;
                    }
                }
            }

            string key = keys.Dequeue();
            var parsedValue = update.ParsedData;

            Log.Info($"ApplyUpdate: Merging to {update.Key}");
            // A deep merge happens only when both the existing value and the update are objects;
            // arrays are replaced whole. With null merging on, updating "a" with {b:null} on
            // {a:{b:1,c:2}} sets b to null, and Normalize then removes it, leaving {a:{c:2}}. The
            // flag defaults to on when no flag manager is supplied.
            if (currentObject[key] is JObject toMergeTo && parsedValue is JObject toMerge)
            {
                Log.Info("ApplyUpdate: merging to JObject");
                try
                {
                    if (_personalFeatureFlagManager?.GetFlagValue("toolbar.merge_json_null_value", false) ?? true)
                        toMergeTo.Merge(toMerge, new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace, MergeNullValueHandling = MergeNullValueHandling.Merge });
                    else
                        toMergeTo.Merge(toMerge, new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
                }
                catch (Exception ex)
                {
                    Log.Warn("ApplyUpdate: exception on JObject merging, falling back to simple re-write merge", ex);
                    currentObject[key] = parsedValue;
                }
            }
            else
            {
                Log.Info("ApplyUpdate: using re-write merge");
                currentObject[key] = parsedValue;
            }
            Normalize(original);
        }

        private void Normalize(JToken original)
        {
            if (original == null)
                return;

            // Children are normalized first, so an object emptied by pruning is removed as well;
            // the property list is copied because properties are removed while it is being walked.
            foreach (JProperty property in original.Children<JProperty>().ToArray())
            {
                Normalize(property.Value);
                if (!property.HasValues || property.Value.Type == JTokenType.Null ||
                    (property.Value.Type == JTokenType.Object && !property.Value.HasValues))
                    property.Remove();
            }
        }

        private static System.Collections.Generic.Queue<string> SplitKey(string key)
        {
            // Either slash separates segments, and a blank segment such as the one in "a//b" or an
            // empty key is rejected.
            var keys = key.Split(new char[] {'\\', '/'});

            Argument.Require(keys.Any() && keys.All(x => !string.IsNullOrWhiteSpace(x)), "key", "Key is not well formed");

            return new System.Collections.Generic.Queue<string>(keys);
        }
    }
}
