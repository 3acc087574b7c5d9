/*
 * Newtonsoft-based IJsonSerializer that shares one JsonSerializer, built once in the static
 * constructor, which writes enums as camel-case strings and dates in the Microsoft format. String
 * output is encoded by default so it can be embedded in a JavaScript string literal.
 */
using System.IO;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace BrariVan.Synapse.WebBrowser.Internal.JsonSerialization
{
    internal sealed class SynapseJsonSerializer : IJsonSerializer
    {
        private static readonly JsonSerializerSettings DefaultSettings;

        public static JsonSerializer Instance { get; }

        static SynapseJsonSerializer()
        {
            DefaultSettings = new JsonSerializerSettings();
            DefaultSettings.DateFormatHandling = DateFormatHandling.MicrosoftDateFormat;
            DefaultSettings.Converters.Add(new StringEnumConverter(camelCaseText: true));

            // Sets the process-wide JsonConvert defaults used by any JsonConvert call that passes
            // no settings of its own. This must come before CreateDefault, which reads those
            // defaults, or Instance would lack the enum converter.
            JsonConvert.DefaultSettings = () => DefaultSettings;

            Instance = JsonSerializer.CreateDefault();
        }

        public T Deserialize<T>(string jsonString)
        {
            using (JsonReader reader = new JsonTextReader(new StringReader(jsonString)))
            {
                return Instance.Deserialize<T>(reader);
            }
        }

        public string SerializeToString<T>(T instance, bool escape = true)
        {
            StringBuilder sb = new StringBuilder();

            using (JsonTextWriter writer = new JsonTextWriter(new StringWriter(sb)))
            {
                Instance.Serialize(jsonWriter: writer, value: instance);
                var ret = sb.ToString();

                // JavaScriptStringEncode escapes quotes, backslashes and control characters
                // without adding surrounding quotes, so {"a":1} becomes {\"a\":1}.
                if (escape)
                {
                    ret = Escape(ret);
                }

                return ret;
            }
        }

        public JToken Serialize<T>(T instance)
        {
            return JToken.FromObject(instance, Instance);
        }

        private static string Escape(string value)
        {
            return HttpUtility.JavaScriptStringEncode(value);
        }
    }
}
