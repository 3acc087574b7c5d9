/*
 * Data contracts for a What's New entry and its content blocks, plus display helpers that are kept
 * out of JSON.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    [DataContract]
    public class WhatsNewDto
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public WhatsNewChannel Channel { get; set; }

        [DataMember]
        public string AppKey { get; set; }

        [DataMember]
        public string Header { get; set; }

        [DataMember]
        public string Image { get; set; }

        [DataMember]
        public string Link { get; set; }

        [DataMember]
        public bool HasRead { get; set; }

        [DataMember]
        public long CreatedAt { get; set; }

        /// <summary>
        /// Excluded from JSON but still a data contract member, so it travels only through data
        /// contract serialization.
        /// </summary>
        [DataMember]
        [JsonIgnore]
        public string AppName { get; set; }

        [DataMember]
        public WhatsNewContentDto Content { get; set; }

        [JsonIgnore]
        public string PresentableContent
        {
            get
            {
                // Block texts are joined with single spaces, so blocks "A" and "B" give "A B".
                // Missing content or blocks give an empty string, and a null Text joins as empty.
                if (Content != null && Content.Blocks != null)
                {
                    return string.Join(" ", Content.Blocks.Select(x => x.Text));
                }

                return string.Empty;
            }
        }

        [JsonIgnore]
        public string WhatsNewAppText => $"What's New in {AppName}";

    }

    [DataContract]
    public class WhatsNewContentDto
    {
        [DataMember]
        public WhatsNewContentBlockDto[] Blocks { get; set; }
    }

    [DataContract]
    public class WhatsNewContentBlockDto
    {
        [DataMember]
        public string Text { get; set; }
    }
}
