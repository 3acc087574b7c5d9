/*
 * Tab strip node of the docking DTO tree, holding an ordered array of tabs. Accept enters the
 * strip, visits each tab in array order and then leaves. If VisitEnter returns false, neither the
 * tabs nor VisitLeave are visited.
 */
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace GarlaTro.Magneto.RemoteTabs.Contracts.Model
{
    public class TabsAreaDto : DockableDto
    {
        internal const string TabsJsonPropertyName = "tabs";

        [DataMember]
        [JsonProperty(PropertyName = TabsJsonPropertyName)]
        public TabDto[] Tabs { get; set; }
        
        public override void Accept(IDockingDtoElementVisitor dtoVisitor)
        {
            var childrenAccepted = dtoVisitor.VisitEnter(this);
            if (!childrenAccepted)
            {
                return;
            }

            // Tabs is iterated without a null check, so a strip being visited must have its array
            // set.
            foreach (var dockable in Tabs)
            {
                dockable.Accept(dtoVisitor);
            }
            dtoVisitor.VisitLeave(this);
        }

        /// <summary>
        /// Returns a new strip whose tabs are each copied through TabDto.MakeCopy, so editing the
        /// copy's tabs leaves the original untouched.
        /// </summary>
        protected override DockableDto CreateInstanceForCopy() => 
            new TabsAreaDto
            {
                Tabs = Tabs.Select(t => t.MakeCopy()).ToArray(),
            };
    }
}
