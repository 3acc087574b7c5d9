/*
 * Data contract for a drop request: the source window key, the receiving area key, and the kind of
 * drop target.
 */
using System.Runtime.Serialization;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.RemoteTabs.Contracts.Automation
{
    [DataContract]
    public class DropRequestDto
    {
        [DataMember]
        public UiKey SourceWindowId { get; set; }

        [DataMember]
        public UiKey RecipientAreaId { get; set; }

        [DataMember]
        public RequestDropTargetType Target { get; set; }
    }
}
