using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;

namespace GarlaTro.Magneto.UI.Windows
{
    /// <summary>
    /// One tab of a Magneto window: a view component held by a tab parent (the window or its tab
    /// control region).
    /// </summary>
    internal interface IMagnetoTabComponent : IUiComponent, IActivationComponentPart
    {
        IMagnetoTabParentComponent Container { get; }

        /// <summary>
        /// Metadata the tab was created with.
        /// </summary>
        ComponentMetadata Metadata { get; }

        bool IsModal { get; }
    }
}
