using GarlaTro.UI.Contracts.Modularity.Controllers.Menu;

namespace GarlaTro.Magneto.UI.Menu.MenuViewPart
{
    /// <summary>
    /// Represents class of view part controller for submenu element menu
    /// </summary>
    internal sealed class SubMenuViewPartController : ChildrenContainerMenuViewPartController, ISubMenuElement
    {
        /// <summary>
        /// <inheritdoc cref="BaseMenuViewPartController.BaseMenuViewPartController" />
        /// </summary>
        public SubMenuViewPartController(IMagnetoComponentMenuInstanceContext componentMenuInstanceContext, IMenuViewPart viewPart, IMenuViewPartControllerFactory menuElementFactory, IMenuViewPartController parent)
            : base(componentMenuInstanceContext, viewPart, menuElementFactory, parent)
        {
        }
    }
}
