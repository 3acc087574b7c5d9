/*
 * One What's New entry deserialized from JSON and exposed through IWhatsNewEntry. The raw
 * JSON-bound StringId and ContentData back the interface-typed Id and Content.
 */
using System;
using BrariVan.Toolbar.DataAccess.WhatsNew;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.DataAccess.Http.WhatsNew
{
    internal class WhatsNewEntry : IWhatsNewEntry
    {
        [JsonProperty("id")]
        public string StringId { get; set; }
        /// <summary>
        /// Parsed on every read, so a missing id throws ArgumentNullException and a malformed one
        /// throws FormatException here, not during deserialization.
        /// </summary>
        [JsonIgnore]
        public Guid Id { get { return Guid.Parse(StringId); } }

        [JsonProperty("author")]
        public string Author { get; set; }

        [JsonProperty("categoryId")]
        public int CategoryId { get; set; }

        [JsonProperty("channel")]
        public WhatsNewChannelType Channel { get; set; }

        [JsonProperty("sendNotification")]
        public bool SendNotification { get; set; }

        [JsonProperty("header")]
        public string Header { get; set; }

        [JsonProperty("content")]
        public WhatsNewContent ContentData { get; set; }
        /// <summary>
        /// Returns the same object as ContentData, which is null when "content" was absent.
        /// </summary>
        [JsonIgnore]
        public IWhatsNewContent Content { get { return ContentData; } }

        [JsonProperty("image")]
        public string Image { get; set; }

        [JsonProperty("notificationIncludeImage")]
        public bool NotificationIncludeImage { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("hasRead")]
        public bool HasRead { get; set; }

        [JsonProperty("createdAt")]
        public long CreatedAt { get; set; }

        [JsonProperty("appKey")]
        public string AppKey { get; set; }

        [JsonProperty("link")]
        public string Link { get; set; }

        [JsonProperty("notificationHeader")]
        public string NotificationHeader { get; set; }

        [JsonProperty("notificationDescription")]
        public string NotificationDescription { get; set; }

    }
}
