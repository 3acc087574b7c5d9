using GarlaTro.UI.Contracts.Modularity.Controllers.Menu;

namespace GarlaTro.Magneto.UI.Menu.MenuViewPart
{
    /// <summary>
    /// Represents class of view part controller element menu
    /// </summary>
    internal sealed class MenuViewPartControllerElement<TElement>
    {
        /// <summary>
        /// Represents instance of menu ViewPart
        /// </summary>
        private readonly IMenuViewPart _menuViewPart;

        /// <summary>
        /// Represents instance of element menu generic type
        /// </summary>
        private readonly TElement _element;

        /// <summary>
        /// Represents instance of menu ViewPart controller
        /// </summary>
        private readonly IMenuViewPartController _elementAsMenuViewPartOwner;

        /// <summary>
        /// Represents class of view part controller elemnt
        /// </summary>
        public MenuViewPartControllerElement(IMenuViewPart menuViewPart, TElement element, IMenuViewPartController elementAsMenuViewPartOwner)
        {
            // Holds the new part together with its controller so the caller can insert the part
            // and hand out the element.
            _menuViewPart = menuViewPart;
            _element = element;
            // The same controller instance is passed as both element and owner by every Create
            // method of the factory.
            _elementAsMenuViewPartOwner = elementAsMenuViewPartOwner;
        }

        /// <summary>
        /// Represents property for get menu ViewPart
        /// </summary>
        public IMenuViewPart MenuViewPart
        {
            get { return _menuViewPart; }
        }

        /// <summary>
        /// Represents property for get element menu generic type
        /// </summary>
        public TElement Element
        {
            get { return _element; }
        }

        /// <summary>
        /// Represents property for get menu ViewPart controller
        /// </summary>
        public IMenuViewPartController ElementAsMenuViewPartOwner
        {
            get { return _elementAsMenuViewPartOwner; }
        }
    }
}
