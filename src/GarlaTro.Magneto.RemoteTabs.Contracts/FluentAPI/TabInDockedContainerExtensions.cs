/*
 * For a tab that sits inside a split slot, goes up from the tab through its strip and slot holder
 * to the enclosing MultiDockBuilder, so the next slot can be taken.
 */
namespace GarlaTro.Magneto.RemoteTabs.Contracts.FluentAPI
{
    public static class TabInDockedContainerExtensions
    {
        public static MultiDockBuilder<TContainer> Dockable<TContainer>(this TabBuilder<MultiDockBuilder<TContainer>> tab)
            where TContainer: INestedBuilder
        {   
            return tab.Up().Up().Up();
        }
    }
}
