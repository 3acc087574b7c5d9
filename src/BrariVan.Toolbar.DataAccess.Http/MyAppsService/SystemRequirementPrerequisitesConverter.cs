/*
 * Read-only Newtonsoft converter for a requirement's "prerequisites" array. Each element's "type"
 * field picks a DTO class. An element with an unhandled type, a missing type or any conversion
 * error becomes an UnknownPrerequisiteDto that holds its raw JSON text, so one bad entry does not
 * fail the whole requirement. WriteJson throws, so the type can only be deserialized.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using BrariVan.Toolbar.DataAccess.MyAppsService;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BrariVan.Toolbar.DataAccess.Http.MyAppsService
{
    [SuppressMessage("ReSharper", "ClassNeverInstantiated.Global", Justification = "Used by reflection")]
    public class SystemRequirementPrerequisitesConverter : JsonConverter
    {
        private const string TypeProperty = "type";

        public override bool CanConvert(Type objectType)
        {
            return typeof(IEnumerable<ISystemRequirementPrerequisiteDto>).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            // An explicit JSON null yields an empty array rather than null.
            if (reader.TokenType == JsonToken.Null)
            {
                return new ISystemRequirementPrerequisiteDto[0];
            }

            // JArray.Load throws if the token is not an array; that error is not caught here.
            var arr = JArray.Load(reader);

            // The output has the same length and order as the input, with one entry per element.
            var result = new ISystemRequirementPrerequisiteDto[arr.Count];
            for (int i = 0; i < arr.Count; i++)
            {
                result[i] = ConvertToPrerequisiteSafe(arr[i]);
            }

            return result;
        }

        private static ISystemRequirementPrerequisiteDto ConvertToPrerequisiteSafe(JToken json)
        {
            ISystemRequirementPrerequisiteDto result = null;
            try
            {
                // A missing "type" yields a null token and a non-object element makes the indexer
                // throw; both exceptions land in the catch.
                var type = json[TypeProperty].ToObject<SystemRequirementPrerequisiteType>();
                switch (type)
                {
                    // Only this case assigns result; any other enum value leaves it null.
                    case SystemRequirementPrerequisiteType.BlacklistedOSVersions:
                        result = json.ToObject<BlacklistedOSVersionsPrerequisiteDto>();
                        break;
                }
            }
            catch (Exception)
            { result = new UnknownPrerequisiteDto(json.ToString()); }
            finally
            {
                // Covers a type that parsed but has no case above, such as a second enum value.
                if (result == null)
                {
                    result = new UnknownPrerequisiteDto(json.ToString());
                }
            }

            return result;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }
    }
}
