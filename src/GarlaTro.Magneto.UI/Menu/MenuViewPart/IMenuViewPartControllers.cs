using System;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.UI.Contracts.Modularity.Controllers.Menu;

namespace GarlaTro.Magneto.UI.Menu.MenuViewPart
{
    /// <summary>
    /// The menu element of one menu view part; it holds the current part of its node, which a
    /// change replaces.
    /// </summary>
    internal interface IMenuViewPartController
    {
        IMenuViewPartController Parent { get; }

        IMenuViewPart Part { get; set; }
    }

    /// <summary>
    /// Takes a changed node into the menu tree: the change goes up through the parents and the
    /// menu's content is built again from the new root.
    /// </summary>
    internal interface IMagnetoMenuModelChangeTracker
    {
        void Replace(IMenuViewPartController partOwner, IMenuViewPart previous, IMenuViewPart next);
    }

    /// <summary>
    /// The menu of one component: its owner, and the change tracker that changes go through one
    /// at a time.
    /// </summary>
    internal interface IMagnetoComponentMenuInstanceContext
    {
        IUiComponent OwningComponent { get; }

        void Synchronized(Action<IMagnetoMenuModelChangeTracker> changeAction);

        T Synchronized<T>(Func<IMagnetoMenuModelChangeTracker, T> changeAction);
    }

    /// <summary>
    /// Makes the menu element of each kind of menu view part, and new elements from descriptors.
    /// </summary>
    internal interface IMenuViewPartControllerFactory
    {
        IHaveChildrenMenuElement Build(IMagnetoComponentMenuInstanceContext componentMenuInstanceContext, IMenuViewPart element);

        IMenuViewPartController Build(IMagnetoComponentMenuInstanceContext componentMenuInstanceContext, IMenuViewPart element, IMenuViewPartController parent);

        MenuViewPartControllerElement<ISeparatorMenuElement> CreateSeparator(SeparatorMenuElementDescriptor child, IMagnetoComponentMenuInstanceContext componentMenuInstanceContext, IMenuViewPartController parent);

        MenuViewPartControllerElement<ICommandMenuElement> CreateCommand(CommandMenuElementDescriptor child, IMagnetoComponentMenuInstanceContext componentMenuInstanceContext, IMenuViewPartController parent);

        MenuViewPartControllerElement<ISubMenuElement> CreateSubMenu(SubMenuElementDescriptor child, IMagnetoComponentMenuInstanceContext componentMenuInstanceContext, IMenuViewPartController parent);
    }
}
