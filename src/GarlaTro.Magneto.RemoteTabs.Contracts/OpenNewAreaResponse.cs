/*
 * Answers an open-new-area request with the key of the created area and the resulting window
 * layout.
 */
using System.Runtime.Serialization;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    [DataContract]
    public class OpenNewAreaResponse
    {
        [DataMember]
        public UiKey AreaId { get; set; }

        [DataMember]
        public WindowDto WindowLayout { get; set; }
    }
}
