using System.Collections.Generic;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LayoutComparer
{
    /// <summary>
    /// Equality comparer that also tells whether a value counts as empty, so that an empty value
    /// can be made to equal null.
    /// </summary>
    public interface IEmptyAndEqualityComparer<T> : IEqualityComparer<T>, IEmptyComparer<T>
    {
    }
}
