/*
 * Serializable pin setting for a window that holds only its order. MakeCopy returns a new instance
 * with the same Order and is used by WindowDto.MakeCopy.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace GarlaTro.Magneto.RemoteTabs.Contracts.Model
{
    [DataContract]
    public class PinnedDto
    {
        [DataMember]
        [JsonProperty(PropertyName = "order")]
        public int Order { get; set; }

        public PinnedDto MakeCopy()
        {
            var pinnedDto = new PinnedDto();
            pinnedDto.Order = Order;
            return pinnedDto;
        }
    }
}
