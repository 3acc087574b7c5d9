using GarlaTro.UI.Contracts.Modularity.Controllers.Menu;

namespace GarlaTro.Magneto.UI.Menu.MenuViewPart
{
    /// <summary>
    /// Represents class of view part controller for separator element menu
    /// </summary>
    internal sealed class SeparatorMenuMenuViewPartController : ChildrenContainerMenuViewPartController, ISeparatorMenuElement
    {
        /// <summary>
        /// <inheritdoc cref="BaseMenuViewPartController.BaseMenuViewPartController"/>
        /// </summary>
        public SeparatorMenuMenuViewPartController(IMagnetoComponentMenuInstanceContext componentMenuInstanceContext, IMenuViewPart viewPart, IMenuViewPartControllerFactory menuElementFactory, IMenuViewPartController parent)
            : base(componentMenuInstanceContext, viewPart, menuElementFactory, parent)
        {
        }
    }
}
