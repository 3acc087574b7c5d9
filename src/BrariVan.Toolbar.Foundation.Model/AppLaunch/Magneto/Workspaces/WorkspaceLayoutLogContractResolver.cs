/*
 * Json.NET contract resolver for log output that drops properties named location, size,
 * proportionalSize, base64Icon or version. A shared static Instance is exposed, and the
 * constructor is protected.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces
{
    public class WorkspaceLayoutLogContractResolver : DefaultContractResolver
    {
        public static readonly WorkspaceLayoutLogContractResolver Instance = new WorkspaceLayoutLogContractResolver();

        private readonly HashSet<string> _propertiesToSkip = new HashSet<string>();

        protected WorkspaceLayoutLogContractResolver()
        {
            // Entries are stored lower-first, for example "Base64Icon" becomes "base64Icon". The
            // HashSet comparison is case-sensitive, so only properties whose resolved name matches
            // exactly are dropped.
            _propertiesToSkip.Add(ToLowerFirst("Location"));
            _propertiesToSkip.Add(ToLowerFirst("Size"));
            _propertiesToSkip.Add(ToLowerFirst("ProportionalSize"));
            _propertiesToSkip.Add(ToLowerFirst("Base64Icon"));
            _propertiesToSkip.Add(ToLowerFirst("Version"));
        }

        protected override JsonProperty CreateProperty(System.Reflection.MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);

            // The predicate ignores the object being serialized, so a property is kept or skipped
            // the same way for every instance.
            property.ShouldSerialize = x => !_propertiesToSkip.Contains(property.PropertyName);

            return property;
        }

        private static string ToLowerFirst(string value)
        {
            // This needs a non-empty string, and it is only called with the constant names above.
            return char.ToLowerInvariant(value[0]) + value.Substring(1);
        }
    }
}
