/*
 * Reads a JSON array of application details one element at a time, so a malformed or unsupported
 * app is dropped instead of failing the whole list. Each object is loaded into a JObject and
 * re-read with a fresh serializer under the outer reader's culture and parse settings. It is kept
 * when its technology is absent or in the supported set. Writing is not supported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Foundation;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BrariVan.Toolbar.DataAccess.Http.MyAppsService
{
    internal class AppDetailsDtoConvertor : JsonConverter
    {
        private static readonly ILog Log = LogManager.GetLogger<AppDetailsDtoConvertor>();

        /// <summary>
        /// Apps whose technology is set but not listed here are dropped; apps with no technology
        /// are kept.
        /// </summary>
        private static readonly HashSet<AppTechnology> _supportedAppTechnologies = new HashSet<AppTechnology> { AppTechnology.Native,
                                                                                                                AppTechnology.DesktopShellEntryPoint,
                                                                                                                AppTechnology.Java,
                                                                                                                AppTechnology.DesktopShellBundle,
                                                                                                                AppTechnology.Web,
                                                                                                                AppTechnology.DotNet,
                                                                                                                AppTechnology.Electron
        };

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns an ApplicationDetailsDto array, or null when the current token isn't StartArray;
        /// for example, three objects where the second throws yield two items and one logged error.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.StartArray)
            {
                // Moves past StartArray onto the first element; the loop runs while the reader
                // sits on an object, so an empty array ends at EndArray with an empty result.
                reader.Read();

                var applicationDetailDtos = new List<ApplicationDetailsDto>();
                while (reader.TokenType == JsonToken.StartObject)
                {
                    var jObject = JObject.Load(reader);
                    using (var jReader = jObject.CreateReader())
                    {
                        // Copies the outer reader's settings so values parse as they would when
                        // read directly.
                        jReader.Culture = reader.Culture;
                        jReader.DateParseHandling = reader.DateParseHandling;
                        jReader.DateTimeZoneHandling = reader.DateTimeZoneHandling;
                        jReader.FloatParseHandling = reader.FloatParseHandling;

                        // A fresh serializer is used, so settings and converters on the passed
                        // serializer don't apply to each item.
                        JsonSerializer jserializer = new JsonSerializer();
                        try
                        {
                            var details = jserializer.Deserialize<ApplicationDetailsDto>(jReader);
                            // Application and GeneralDetails must be non-null here; otherwise the
                            // NullReferenceException is caught below and the item is skipped.
                            if (!details.Application.GeneralDetails.AppTechnology.HasValue ||
                                _supportedAppTechnologies.Contains(details.Application.GeneralDetails.AppTechnology.Value))
                            {
                                applicationDetailDtos.Add(details);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Logs the exception with the failing object's JSON shortened by
                            // StringHelper.TruncateLongString.
                            Log.ErrorFormat("Failed to parse app JSON: {0}", ex, StringHelper.TruncateLongString(jObject.ToString(), 100));
                        }
                    }
                    // JObject.Load leaves the reader on the object's EndObject, so this step moves
                    // to the next element or to EndArray.
                    reader.Read();
                }

                return applicationDetailDtos.ToArray();
            }
            return null;
        }

        public override bool CanConvert(Type objectType)
        {
            // Applies only when the target type is MyAppsResponseDto.
            return objectType == typeof(MyAppsResponseDto);
        }
    }
}
