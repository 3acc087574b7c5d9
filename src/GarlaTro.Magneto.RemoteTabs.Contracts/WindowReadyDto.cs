/*
 * Data contract naming a window by key, together with the keys of its areas that are ready.
 */
using System.Runtime.Serialization;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    [DataContract]
    public class WindowReadyDto
    {
        [DataMember]
        public UiKey WindowKey { get; set; }

        [DataMember]
        public UiKey[] ReadyAreasKeys { get; set; }
    }
}
