/*
 * Generic data contract that pairs any item with a checked flag, used for selectable lists such as
 * running windows.
 */
using System.Runtime.Serialization;

namespace GarlaTro.Magneto.RemoteTabs.Contracts.Automation.UxAutomationModels
{
    [DataContract]
    public class CheckableItem<T>
    {
        [DataMember]
        public bool Checked { get; set; }

        [DataMember]
        public T Item { get; set; }
    }
}
