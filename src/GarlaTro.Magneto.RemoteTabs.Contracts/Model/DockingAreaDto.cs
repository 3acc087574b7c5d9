/*
 * A split node of the layout tree that holds child dockables laid out along one orientation; both
 * traversal and copying recurse into the children.
 */
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Controls;
using JsonSerializer = Newtonsoft.Json.JsonSerializer;
using Newtonsoft.Json;

namespace GarlaTro.Magneto.RemoteTabs.Contracts.Model
{
    [KnownType(typeof(DockingAreaDto))]
    [KnownType(typeof(TabsAreaDto))]
    public class DockingAreaDto : DockableDto
    {
        /// <summary>
        /// DockableDtoJsonConverter detects this node type by a literal "dockables" key, so the two
        /// names must stay equal.
        /// </summary>
        internal const string DockablesJsonPropertyName = "dockables";

        [DataMember]
        [JsonProperty(PropertyName = "orientation")]
        public Orientation SplitsOrientation { get; set; }

        [DataMember]
        [JsonProperty(PropertyName = DockablesJsonPropertyName)]
        public DockableDto[] Dockables { get; set; }

        /// <summary>
        /// A false VisitEnter skips both the children and VisitLeave. Dockables must be non-null
        /// here, since a foreach over null throws.
        /// </summary>
        public override void Accept(IDockingDtoElementVisitor dtoVisitor)
        {
            if (dtoVisitor.VisitEnter(this))
            {
                foreach (var subTree in Dockables)
                {
                    subTree.Accept(dtoVisitor);
                }

                dtoVisitor.VisitLeave(this);
            }
        }

        /// <summary>
        /// Each child is copied through its own MakeCopy, so the whole subtree is duplicated rather
        /// than shared with the source.
        /// </summary>
        protected override DockableDto CreateInstanceForCopy()
        {
            return new DockingAreaDto
            {
                SplitsOrientation = SplitsOrientation,
                Dockables = Dockables.Select(d => d.MakeCopy()).ToArray()
            };
        }
    }
}
