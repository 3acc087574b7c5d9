/*
 * Produces a SHA-256 fingerprint of a window layout, so two layouts that differ only in ignored
 * fields hash alike.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage
{
    /// <summary>
    /// Hashes a window layout as its JSON form (the window description expanded), leaving out the
    /// fields named, at any depth; the names are compared lower-cased.
    /// </summary>
    internal static class WindowHashingUtility
    {
        public static string ComputeHash(WindowLayoutItem window, string[] lowerCaseFieldsToIgnore)
        {
            var json = JObject.FromObject(window);
            // Dto is written explicitly, as JSON null when absent.
            json["Dto"] = window.Dto == null ? JValue.CreateNull() : JToken.FromObject(window.Dto);
            // The set uses the default case-sensitive comparer, so the ignore list must already be
            // lower-case; property names are lower-cased before the lookup. For example,
            // openedonepochtimestamp drops every OpenedOnEpochTimestamp.
            RemoveFields(json, new HashSet<string>(lowerCaseFieldsToIgnore));

            using (var sha = SHA256.Create())
            {
                // Compact JSON keeps whitespace out of the hash.
                var bytes = sha.ComputeHash(Encoding.UTF8.GetBytes(json.ToString(Formatting.None)));
                // Gives 64 upper-case hex characters without separators.
                return BitConverter.ToString(bytes).Replace("-", "");
            }
        }

        private static void RemoveFields(JToken token, HashSet<string> fieldsToIgnore)
        {
            // Copied to an array because properties are removed while iterating.
            foreach (var property in token.Children().OfType<JProperty>().ToArray())
            {
                if (fieldsToIgnore.Contains(property.Name.ToLowerInvariant()))
                {
                    property.Remove();
                }
            }

            // Runs after removal, so removed subtrees are not visited; both property values and
            // array items are searched.
            foreach (var child in token.Children())
            {
                RemoveFields(child is JProperty property ? property.Value : child, fieldsToIgnore);
            }
        }
    }
}
