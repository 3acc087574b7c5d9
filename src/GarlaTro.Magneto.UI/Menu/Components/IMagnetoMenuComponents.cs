using BrariVan.Shell.Core.Modularity;
using GarlaTro.UI.Contracts.Constants;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;

namespace GarlaTro.Magneto.UI.Menu.Components
{
    /// <summary>
    /// An entry of a Magneto menu region; a region destroys its entries with itself.
    /// </summary>
    internal interface IMagnetoMenuItemComponent : IUiComponent, IDestroyComponentPart
    {
    }

    /// <summary>
    /// A menu command: title, icon, tooltip, input gesture and command, and the factory of the
    /// component it opens.
    /// </summary>
    internal interface IMagnetoMenuCommandComponent :
        IMagnetoMenuItemComponent,
        ITitleComponentPart,
        IIconComponentPart,
        IToolTipComponentPart,
        IInputGestureComponentPart,
        ICommandComponentPart,
        ILinkedFactoryComponentPart,
        IPermissionComponentPart,
        IObservablePermissionComponentPart
    {
    }

    /// <summary>
    /// A menu region holding menu entries: a sub menu, or a separator when it has the separator
    /// style or no title.
    /// </summary>
    internal interface IMagnetoMenuRegionComponent :
        IUiComponent,
        IContainerComponentPart<IMagnetoMenuItemComponent>,
        ITitleComponentPart,
        IIconComponentPart,
        IToolTipComponentPart,
        IPermissionComponentPart,
        IObservablePermissionComponentPart
    {
        RegionStyle Style { get; }
    }
}
