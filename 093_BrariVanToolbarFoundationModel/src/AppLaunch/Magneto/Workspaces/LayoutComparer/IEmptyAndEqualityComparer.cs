using System.Collections.Generic;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LayoutComparer
{
    /// <summary>
    /// An equality comparer that also tells whether a value counts as empty.
    /// </summary>
    public interface IEmptyAndEqualityComparer<T> : IEqualityComparer<T>, IEmptyComparer<T>
    {
    }
}
