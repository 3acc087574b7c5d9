/*
 * Base visitor for code that cares only about tabs. It enters every docking area and tab strip by
 * returning true and does nothing on leave, so subclasses only implement Visit for each TabDto.
 */
namespace GarlaTro.Magneto.RemoteTabs.Contracts.Model
{
    public abstract class TabDtoVisitor : IDockingDtoElementVisitor
    {
        public abstract void Visit(TabDto tabDto);

        public bool VisitEnter(DockingAreaDto dockingAreaDto)
        {
            return true;
        }

        public void VisitLeave(DockingAreaDto dockingAreaDto)
        {
        }

        public bool VisitEnter(TabsAreaDto tabsAreaDto)
        {
            return true;
        }

        public void VisitLeave(TabsAreaDto tabsAreaDto)
        {
        }
    }
}
