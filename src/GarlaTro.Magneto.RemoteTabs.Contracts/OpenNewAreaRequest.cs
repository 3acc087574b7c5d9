/*
 * Asks a host to open a new area. It carries the tab, the key and target it is placed relative to,
 * a keep-host-size flag, a relative percentage and the app's info, all as data members.
 */
using System.Runtime.Serialization;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    [DataContract]
    public class OpenNewAreaRequest
    {
        [DataMember]
        public TabDto Area { get; set; }

        [DataMember]
        public UiKey RelativeTo { get; set; }
        
        [DataMember]
        public NewAreaTarget Target { get; set; }
        
        [DataMember]
        public bool KeepHostSize { get; set; }
        
        [DataMember]
        public int RelativePercentage { get; set; }

        [DataMember]
        public AppInfo AppInfo { get; set; }
    }
}
