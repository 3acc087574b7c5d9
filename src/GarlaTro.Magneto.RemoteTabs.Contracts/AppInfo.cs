/*
 * Holds an application's type, display name and raw icon bytes; all three are data members.
 */
using System.Runtime.Serialization;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    [DataContract]
    public class AppInfo
    {
        [DataMember]
        public string AppType { get; set; }
        [DataMember]
        public string DisplayName { get; set; }
        [DataMember]
        public byte[] Icon { get; set; }
    }
}
