using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Core.Modularity;

namespace GarlaTro.Magneto.UI.Windows
{
    /// <summary>
    /// One tab of a Magneto window: a view component held by a tab parent (the window or its tab
    /// control region).
    /// </summary>
    internal interface IMagnetoTabComponent : IUiComponent
    {
        IMagnetoTabParentComponent Container { get; }

        /// <summary>
        /// Metadata the tab was created with.
        /// </summary>
        ComponentMetadata Metadata { get; }
    }
}
