/*
 * One log entry from a page's JSON, filled through the constructor; Level is read as an enum name
 * and Time as Unix milliseconds.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host.Loggers
{
    internal sealed class LogData
    {
        public string Message { get; }

        [JsonConverter(typeof(StringEnumConverter))]
        public LogDataLevel Level { get; }

        public long Time { get; }

        public LogData(string message, LogDataLevel level, long time)
        {
            Message = message;
            Level = level;
            Time = time;
        }
    }
}
