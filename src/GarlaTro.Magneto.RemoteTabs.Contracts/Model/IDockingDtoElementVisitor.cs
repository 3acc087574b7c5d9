/*
 * Container DTOs get a VisitEnter that returns bool and a matching VisitLeave, while tabs get a
 * single Visit. What the bool does is up to each Accept implementation.
 */
namespace GarlaTro.Magneto.RemoteTabs.Contracts.Model
{
    public interface IDockingDtoElementVisitor
    {
        bool VisitEnter(DockingAreaDto dockingAreaDto);

        void VisitLeave(DockingAreaDto dockingAreaDto);

        bool VisitEnter(TabsAreaDto tabsAreaDto);

        void VisitLeave(TabsAreaDto tabsAreaDto);

        void Visit(TabDto tabDto);
    }
}
