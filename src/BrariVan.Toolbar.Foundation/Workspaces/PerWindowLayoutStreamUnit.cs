using System.Collections.Generic;

namespace BrariVan.Toolbar.Foundation.Workspaces
{
    /// <summary>
    /// Carries one layout item per stored window; the list is kept as given, without copying or
    /// validation.
    /// </summary>
    public class PerWindowLayoutStreamUnit
    {
        public PerWindowLayoutStreamUnit(IReadOnlyList<IStorableWindow<IWindowLayoutItem>> windowLayoutItems)
        {
            WindowLayoutItems = windowLayoutItems;
        }

        /// <summary>
        /// Each item will bet converted to AppArea descriptions, together with the corresponding app keys.
        /// </summary>
        /// <remarks>Just that <see cref="WorkspacesInfoProvider.GetLayoutJsonDescriptions"/> will do the conversion</remarks>
        public IReadOnlyList<IStorableWindow<IWindowLayoutItem>> WindowLayoutItems { get; }
    }
}
