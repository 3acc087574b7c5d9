/*
 * Builds, for each container window component, the set of collaborators that keep that window in
 * step with the tab components it hosts. Create wires a visibility aggregator, a window strategy
 * decorator around it and a composite component count handler. It then registers the calculators
 * that derive size, title, icon, menu, close, style and other window properties as observers of
 * that handler, and returns the handler together with the decorator. The constructor's
 * dependencies are shared by every container built here, while each Create call makes fresh
 * observer instances, so no calculator state is shared between containers.
 */
using System.Threading.Tasks;
using BrariVan.Common;
using GarlaTro.UI.Contracts.Application;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.Windows.Strategies;

namespace GarlaTro.Magneto.UI.Windows.TabContainer
{
    /// <summary>
    /// Factory for use by the <see cref="TabContainerManagerController"/> which has logic for creating a <see cref="IMagnetoWindowComponent"/>s
    /// that is a tab container containing <see cref="IMagnetoTabComponent"/>.
    /// That window will be initialized with the <see cref="IMagnetoWindowComponent"/> provided along with the <see cref="TabContainerComponentPartData"/>.
    /// </summary>
    internal sealed class TabContainerComponentPartFactory : IFactory<IMagnetoWindowComponent, TabContainerComponentPartData>
    {
        /// <summary>
        /// These are held only to be passed on to the per-container helpers made in Create; the
        /// factory keeps no per-container state of its own.
        /// </summary>
        private readonly IUiRepository _uiRepository;
        private readonly IWindowStrategy _windowStrategy;
        private readonly IApplicationProxy _application;
        private readonly TaskFactory _backgroundTaskFactory;
        private readonly TaskFactory _uiTaskFactory;
        private readonly IMultiComponentTitleProvider _multiComponentTitleProvider;
        private readonly IWindowTitlePostfixCalculator _titlePostfixCalculator;
        private readonly IWindowsTitleRegistry _windowsTitleRegistry;

        public TabContainerComponentPartFactory(
            IUiRepository uiRepository,
            IWindowStrategy windowStrategy,
            IApplicationProxy application,
            TaskFactory backgroundTaskFactory,
            TaskFactory uiTaskFactory,
            IMultiComponentTitleProvider multiComponentTitleProvider,
            IWindowTitlePostfixCalculator titlePostfixCalculator,
            IWindowsTitleRegistry windowsTitleRegistry)
        {
            // All eight dependencies are checked here, so a missing one fails when the factory is
            // constructed rather than later inside Create.
            Guard.ArgumentIsNotNull(uiRepository, "uiRepository");
            Guard.ArgumentIsNotNull(windowStrategy, "windowStrategy");
            Guard.ArgumentIsNotNull(backgroundTaskFactory, "backgroundTaskFactory");
            Guard.ArgumentIsNotNull(uiTaskFactory, "uiTaskFactory");
            Guard.ArgumentIsNotNull(application, "application");
            Guard.ArgumentIsNotNull(multiComponentTitleProvider, "multiComponentTitleProvider");
            Guard.ArgumentIsNotNull(titlePostfixCalculator, "titlePostfixCalculator");
            Guard.ArgumentIsNotNull(windowsTitleRegistry, "windowsTitleRegistry");
            this._uiRepository = uiRepository;
            this._windowStrategy = windowStrategy;
            this._application = application;
            this._backgroundTaskFactory = backgroundTaskFactory;
            this._uiTaskFactory = uiTaskFactory;
            this._multiComponentTitleProvider = multiComponentTitleProvider;
            this._titlePostfixCalculator = titlePostfixCalculator;
            this._windowsTitleRegistry = windowsTitleRegistry;
        }

        /// <summary>
        /// Creates a <see cref="TabContainerComponentPartData"/> instance for a window component that is backed by a <see cref="IMagnetoTabComponent"/>.
        /// </summary>
        public TabContainerComponentPartData Create(IMagnetoWindowComponent containerComponent)
        {
            // The same aggregator instance goes both into the strategy decorator and, at the end,
            // into the count handler's subscriptions, so both work from one visibility state.
            var visibilityAggregator = new VisibilityAggregator(containerComponent, this._backgroundTaskFactory, this._uiTaskFactory);
            //// Decorate the window strategy with visiblity functionality; this means the visibility component part owning component will retain visiblity logic
            var visibilityComponentPartWindowStrategyDecorator = new VisibilityComponentPartWindowStrategyDecorator(this._uiRepository, containerComponent, this._windowStrategy, visibilityAggregator);
            // Every calculator below observes this handler; those added with
            // SubscribeAdditionObserver implement the single/multiple component callbacks, while
            // those added with Subscribe are built with the container and both task factories and
            // keep their own container context, as TitleCalculator does.
            var compositeComponentCountHandler = new CompositeComponentCountHandler(containerComponent, this._backgroundTaskFactory, this._uiTaskFactory);

            compositeComponentCountHandler.SubscribeAdditionObserver(new ControlledResizeCalculator());
            // Calculators such as this one hold per-container state (subscription tokens, a
            // latch), which is why a new instance is created on every Create call.
            compositeComponentCountHandler.SubscribeAdditionObserver(new SizePropertiesCalculator());
            compositeComponentCountHandler.SubscribeAdditionObserver(new ViewButtonsCalculator());
            compositeComponentCountHandler.Subscribe(new CanBeClosedAggregator(containerComponent, this._backgroundTaskFactory, this._uiTaskFactory));
            // TitleCalculator receives the title provider, postfix calculator and title registry
            // because it both generates multi-tab titles and passes every title through the
            // registry before showing it.
            compositeComponentCountHandler.Subscribe(new TitleCalculator(containerComponent, this._backgroundTaskFactory, this._uiTaskFactory, this._multiComponentTitleProvider, this._titlePostfixCalculator, this._windowsTitleRegistry));
            compositeComponentCountHandler.Subscribe(new IconCalculator(containerComponent, this._backgroundTaskFactory, this._uiTaskFactory));
            compositeComponentCountHandler.Subscribe(new MenuCalculator(containerComponent, this._backgroundTaskFactory, this._uiTaskFactory));
            compositeComponentCountHandler.SubscribeAdditionObserver(new AddTabCalculator());
            compositeComponentCountHandler.SubscribeAdditionObserver(new WindwowStrategyPropertiesCalculator());
            compositeComponentCountHandler.SubscribeAdditionObserver(new ShowInTaskbarCalculator());
            compositeComponentCountHandler.SubscribeAdditionObserver(new GroupMovingEnabledCalculator());
            compositeComponentCountHandler.SubscribeAdditionObserver(new WindowStyleCalculator(this._application));
            compositeComponentCountHandler.SubscribeAdditionObserver(new MaximizedWindowStateCalculator());

            // Order matters below;
            // Title and Icon calculations need to be done in ContainerComponentClosedHandler if last component is removed from the container
            compositeComponentCountHandler.Subscribe(visibilityAggregator);

            // The count handler is returned as the child component handler and the decorator as
            // the visibility part; the aggregator is reachable only through those two.
            return new TabContainerComponentPartData(compositeComponentCountHandler, visibilityComponentPartWindowStrategyDecorator);
        }
    }
}
