/*
 * One content block of a What's New entry, read from JSON. Style ranges, entity ranges and data
 * are typed as object, so Json.NET fills them with its own token objects rather than typed values.
 */
using BrariVan.Toolbar.DataAccess.WhatsNew;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.DataAccess.Http.WhatsNew
{
    internal class WhatsNewBlock : IWhatsNewBlock
    {
        [JsonProperty("key")]
        public string Key { get; set; }

        [JsonProperty("text")]
        public string Text { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("depth")]
        public int Depth { get; set; }

        [JsonProperty("inlineStyleRanges")]
        public object[] InlineStyleRanges { get; set; }

        [JsonProperty("entityRanges")]
        public object[] EntityRanges { get; set; }

        [JsonProperty("data")]
        public object Data { get; set; }
    }
}
