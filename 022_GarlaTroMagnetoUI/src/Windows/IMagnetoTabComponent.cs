using System;
using BrariVan.Shell.Contracts;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.UI.Contracts.Constants;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;

namespace GarlaTro.Magneto.UI.Windows
{
    /// <summary>
    /// One tab of a Magneto window: a view component held by a tab parent (the window or its tab
    /// control region).
    /// </summary>
    internal interface IMagnetoTabComponent : IUiComponent, IActivationComponentPart, ITitleComponentPart, IIconComponentPart, IMenuComponentController
    {
        IMagnetoTabParentComponent Container { get; }

        /// <summary>
        /// Metadata the tab was created with.
        /// </summary>
        ComponentMetadata Metadata { get; }

        bool IsModal { get; }

        WindowOwnerOption Owner { get; }

        WindowPlacement? Placement { get; }

        bool ShowInTaskbar { get; }

        bool? ShowMaximized { get; }

        event EventHandler ShowMaximizedChanged;

        ViewStyle ViewStyle { get; }
    }
}
