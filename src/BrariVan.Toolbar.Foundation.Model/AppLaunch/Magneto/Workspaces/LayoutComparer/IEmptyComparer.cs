/*
 * Tests whether a value counts as empty; the interface is contravariant in T.
 */
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LayoutComparer
{
    public interface IEmptyComparer<in T>
    {
        bool IsEmpty(T arg);
    }
}
