/*
 * Data contract that pairs a visibility flag with an array of menu items, which may be any
 * MenuItem subtype.
 */
using System.Runtime.Serialization;

namespace GarlaTro.Magneto.RemoteTabs.Contracts.Automation
{
    [DataContract]
    public class LayoutMenuItems
    {
        [DataMember]
        public bool IsVisible { get; set; }

        [DataMember]
        public MenuItem[] Items { get; set; }
    }
}
