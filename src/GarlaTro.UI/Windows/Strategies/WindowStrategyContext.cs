using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Modularity;

namespace GarlaTro.UI.Windows.Strategies
{
    /// <summary>
    /// Holds data required within a specific <see cref="IWindowStrategy"/>
    /// </summary>
    public sealed class WindowStrategyContext
    {
        private readonly IUiComponent _componentController;
        private readonly IUiComponent _ownerController;
        private readonly IWindow _componentWindow;
        private readonly IUiRepository _uiRepository;
        private readonly IWindow _ownerWindow;
        private readonly IWindowStrategyControllerPart _windowStrategyControllerPart;
        private readonly bool _skipSplashScreen;

        /// <summary>
        /// Owner window and strategy controller part are not checked and may be null; the splash
        /// screen flag stays false with this constructor.
        /// </summary>
        public WindowStrategyContext(IUiComponent componentController, IUiComponent ownerController, IWindow componentWindow, IUiRepository uiRepository, IWindow ownerWindow, IWindowStrategyControllerPart windowStrategyControllerPart)
        {
            Guard.ArgumentIsNotNull(componentController, nameof(componentController));
            Guard.ArgumentIsNotNull(componentWindow, nameof(componentWindow));
            // The owner controller is required even though the owner window may be absent.
            Guard.ArgumentIsNotNull(ownerController, nameof(ownerController));
            Guard.ArgumentIsNotNull(uiRepository, nameof(uiRepository));

            _componentController = componentController;
            _ownerController = ownerController;
            _componentWindow = componentWindow;
            _uiRepository = uiRepository;
            _ownerWindow = ownerWindow;
            _windowStrategyControllerPart = windowStrategyControllerPart;
        }

        public WindowStrategyContext(IUiComponent componentController, IUiComponent ownerController, IWindow componentWindow, IUiRepository uiRepository, IWindow ownerWindow, IWindowStrategyControllerPart windowStrategyControllerPart, bool skipSplashScreen)
        {
            Guard.ArgumentIsNotNull(componentController, nameof(componentController));
            Guard.ArgumentIsNotNull(componentWindow, nameof(componentWindow));
            Guard.ArgumentIsNotNull(ownerController, nameof(ownerController));
            Guard.ArgumentIsNotNull(uiRepository, nameof(uiRepository));

            _componentController = componentController;
            _ownerController = ownerController;
            _componentWindow = componentWindow;
            _uiRepository = uiRepository;
            _ownerWindow = ownerWindow;
            _windowStrategyControllerPart = windowStrategyControllerPart;
            _skipSplashScreen = skipSplashScreen;
        }

        /// <summary>
        /// Gets the component controller key.
        /// </summary>
        public UiKey ComponentKey => _componentController.ComponentKey;

        /// <summary>
        /// Gets the family key.
        /// </summary>
        public UiKey FamilyKey => _windowStrategyControllerPart.FamilyKey;

        /// <summary>
        /// Gets the component controller for the Window.
        /// </summary>
        /// <value>The component controller.</value>
        public IUiComponent ComponentController => _componentController;

        /// <summary>
        /// Gets the component window.
        /// </summary>
        /// <value>The component window.</value>
        public IWindow ComponentWindow => _componentWindow;

        /// <summary>
        /// Gets the owner window, if there's one.
        /// </summary>
        /// <value>The owner window.</value>
        public IWindow OwnerWindow => _ownerWindow;

        /// <summary>
        /// Gets the owner controller for the Window.
        /// </summary>
        /// <value>The owner controller.</value>
        public IUiComponent OwnerController => _ownerController;

        /// <summary>
        /// Gets the UI repository associated with this component.
        /// </summary>
        public IUiRepository UiRepository => _uiRepository;

        /// <summary>
        /// May be null, because neither constructor checks it.
        /// </summary>
        public IWindowStrategyControllerPart WindowStrategyControllerPart => _windowStrategyControllerPart;

        /// <summary>
        /// Only the constructor that takes skipSplashScreen sets this; otherwise it is false.
        /// </summary>
        public bool SkipSplashScreen => _skipSplashScreen;
    }
}
