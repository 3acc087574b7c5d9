/*
 * Holds an entry's content: its typed blocks and an untyped entity map.
 */
using System.Linq;
using BrariVan.Toolbar.DataAccess.WhatsNew;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.DataAccess.Http.WhatsNew
{
    internal class WhatsNewContent : IWhatsNewContent
    {
        [JsonProperty("blocks")]
        public WhatsNewBlock[] BlocksData { get; set; }
        /// <summary>
        /// Returns null when no "blocks" were read. Otherwise it builds a new array on every
        /// access, so replacing elements in the returned array does not change BlocksData.
        /// </summary>
        [JsonIgnore]
        public IWhatsNewBlock[] Blocks { get { return BlocksData?.Cast<IWhatsNewBlock>().ToArray(); } }

        [JsonProperty("entityMap")]
        public object EntityMap { get; set; }
    }
}
