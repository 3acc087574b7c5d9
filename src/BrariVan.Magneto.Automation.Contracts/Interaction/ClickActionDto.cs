/*
 * Wraps a single click action in a serializable data contract for automation.
 */
using System.Runtime.Serialization;

namespace BrariVan.Magneto.Automation.Contracts.Interaction
{
    [DataContract]
    public class ClickActionDto
    {
        [DataMember]
        public ClickAction Action { get; set; }
    }
}
