/*
 * Builds a controller tree that mirrors an IMenuViewPart tree and can also create single new
 * separator, command or submenu controllers. Separator and submenu parts recurse into their items,
 * passing themselves as the parent. Command parts are leaves whose items are not visited. The
 * Create methods make a new view part with no children, owned by the context's component, and wrap
 * it together with its controller.
 */
using GarlaTro.Magneto.UI.Menu.Models;
using GarlaTro.UI.Contracts.Modularity.Controllers.Menu;

namespace GarlaTro.Magneto.UI.Menu.MenuViewPart
{
    /// <summary>
    /// Represents class of menu ViewPart controller factory
    /// </summary>
    internal sealed class MenuViewPartControllerFactory : IMenuViewPartControllerFactory
    {
        /// <summary>
        /// <inheritdoc cref="IMenuViewPartControllerFactory.Build(IMagnetoComponentMenuInstanceContext, IMenuViewPart)"/>
        /// </summary>
        public IHaveChildrenMenuElement Build(IMagnetoComponentMenuInstanceContext componentMenuInstanceContext, IMenuViewPart element)
        {
            // The root is built with no parent controller, and the result is cast to
            // IHaveChildrenMenuElement.
            return (IHaveChildrenMenuElement)Build(componentMenuInstanceContext, element, null);
        }

        /// <summary>
        /// <inheritdoc cref="IMenuViewPartControllerFactory.Build(IMagnetoComponentMenuInstanceContext, IMenuViewPart, IMenuViewPartController)"/>
        /// </summary>
        public IMenuViewPartController Build(IMagnetoComponentMenuInstanceContext componentMenuInstanceContext, IMenuViewPart element, IMenuViewPartController parent)
        {
            // The checks run in a fixed order, so a model that implements more than one of these
            // interfaces takes the first matching branch.
            if (element.ComponentModel is ISeparatorMenuItemModel)
            {
                var children = new IMenuViewPartController[element.Items.Length];
                // The parent controller is constructed before its children, so it can be passed to
                // each child as that child's parent.
                var separatorMenuViewPartController = new SeparatorMenuMenuViewPartController(componentMenuInstanceContext, element, this, parent);
                FillChildren(componentMenuInstanceContext, element, children, separatorMenuViewPartController);

                return separatorMenuViewPartController;
            }

            if (element.ComponentModel is ISubMenuItemModel)
            {
                var children = new IMenuViewPartController[element.Items.Length];
                // The same pattern as for separators: the controller is created first and then
                // given to FillChildren as the parent for every item.
                var subMenuViewPartController = new SubMenuViewPartController(componentMenuInstanceContext, element, this, parent);
                FillChildren(componentMenuInstanceContext, element, children, subMenuViewPartController);

                return subMenuViewPartController;
            }

            if (element.ComponentModel is ICommandMenuItemModel)
            {
                // Items under a command part are not visited, so no controllers are built for
                // them.
                return new CommandMenuViewPartController(componentMenuInstanceContext, element, parent);
            }

            // Any model type outside the three handled here throws, and this also stops any parent
            // that was recursing into it.
            throw new System.NotSupportedException(string.Format("Element of type {0} is not supported", element.GetType()));
        }

        /// <summary>
        /// Represents method to fill children elements menu
        /// </summary>
        private void FillChildren(IMagnetoComponentMenuInstanceContext componentMenuInstanceContext, IMenuViewPart element, IMenuViewPartController[] children, IMenuViewPartController parent)
        {
            for (int i = 0; i < element.Items.Length; i++)
            {
                // Each child is built with the same context and the same parent, so children[i]
                // corresponds to element.Items[i].
                children[i] = Build(componentMenuInstanceContext, element.Items[i], parent);
            }
        }

        /// <summary>
        /// Represents method to create new instancce of controller menu separetor
        /// </summary>
        public MenuViewPartControllerElement<ISeparatorMenuElement> CreateSeparator(SeparatorMenuElementDescriptor child, IMagnetoComponentMenuInstanceContext componentMenuInstanceContext, IMenuViewPartController parent)
        {
            // The descriptor constructor uses the descriptor's key, or a new UiKey.Create() key
            // when that key is UiKey.Empty, and it takes the order from the descriptor.
            IMenuViewPart menuViewPart = new MenuViewPart(child, componentMenuInstanceContext.OwningComponent, new SeparatorMenuItemModel(child), new IMenuViewPart[0]);
            var newItem = new SeparatorMenuMenuViewPartController(componentMenuInstanceContext, menuViewPart, this, parent);
            // The same controller object is passed as both the typed element and the menu view
            // part owner.
            return new MenuViewPartControllerElement<ISeparatorMenuElement>(menuViewPart, newItem, newItem);
        }

        /// <summary>
        /// Represents method to create new instancce of controller menu command
        /// </summary>
        public MenuViewPartControllerElement<ICommandMenuElement> CreateCommand(CommandMenuElementDescriptor child, IMagnetoComponentMenuInstanceContext componentMenuInstanceContext, IMenuViewPartController parent)
        {
            // The command model is built from the descriptor, and the part starts with no child
            // items.
            IMenuViewPart menuViewPart = new MenuViewPart(child, componentMenuInstanceContext.OwningComponent, new CommandMenuItemModel(child), new IMenuViewPart[0]);
            var newItem = new CommandMenuViewPartController(componentMenuInstanceContext, menuViewPart, parent);
            return new MenuViewPartControllerElement<ICommandMenuElement>(menuViewPart, newItem, newItem);            
        }

        /// <summary>
        /// Represents method to create new instancce of controller menu submenu
        /// </summary>
        public MenuViewPartControllerElement<ISubMenuElement> CreateSubMenu(SubMenuElementDescriptor child, IMagnetoComponentMenuInstanceContext componentMenuInstanceContext, IMenuViewPartController parent)
        {
            // The new submenu starts with an empty item array, and the controller is given this
            // factory so later children can be created through it.
            IMenuViewPart menuViewPart = new MenuViewPart(child, componentMenuInstanceContext.OwningComponent, new SubMenuItemModel(child), new IMenuViewPart[0]);
            var newItem = new SubMenuViewPartController(componentMenuInstanceContext, menuViewPart, this, parent);
            return new MenuViewPartControllerElement<ISubMenuElement>(menuViewPart, newItem, newItem);
        }
    }
}
