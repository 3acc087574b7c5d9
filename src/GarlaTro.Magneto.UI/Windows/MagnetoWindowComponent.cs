/*
 * Hosts a tabbed top-level window. It wraps an IMagnetoWindow and hands that window out as most of
 * its component parts and controllers. Child tab components are kept in a concurrent dictionary.
 * Add, Initialize and Remove chain their steps on the background scheduler: first the
 * child-component handler, then the container region subject. Window property changes are posted
 * through the UI task factory. Service events and the window's topmost event keep the ribbon
 * button, navigation and app-launch state current until OnClosed unsubscribes them. Closing asks
 * every tab for approval and destroys the approved ones. Window geometry and title are captured
 * and restored through MagnetoWindowComponentState.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Common.Logging;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Controls;
using BrariVan.Shell.Contracts;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.UI.WhatsNew;
using GarlaTro.UI.Contracts.Application;
using GarlaTro.UI.Contracts.Flyout;
using GarlaTro.UI.Contracts.Layout;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Contracts.Modularity.Controllers.Badges;
using GarlaTro.UI.Contracts.StateSerialization;
using GarlaTro.UI.Contracts.Windows;
using GarlaTro.UI.Layout;
using GarlaTro.UI.Modularity.Components;
using GarlaTro.UI.Modularity.ComponentParts;
using GarlaTro.UI.Windows;
using GarlaTro.Magneto.UI.Flyout;
using GarlaTro.Magneto.UI.Windows.TabContainer;
using GarlaTro.Magneto.UI.Windows.TabContainer.RegionSubject;
using GarlaTro.UI.Modularity.Controllers;
using IAsyncDisposable = GarlaTro.Magneto.UI.Windows.TabContainer.IAsyncDisposable;

namespace GarlaTro.Magneto.UI.Windows
{
    /// <summary>
    /// Many of the base component parts (activation, close, content, input, enable, controlled
    /// size) are served directly by the wrapped window instance. Selection, suspending, title and
    /// visibility have their own part objects.
    /// </summary>
    internal class MagnetoWindowComponent : BaseViewComponent, IMagnetoWindowComponent
    {


        private static readonly ILog Logger = LogManager.GetLogger<MagnetoWindowComponent>();

        /// <summary>
        /// Handlers live in the base event list under IconChangedEventKey. Only the Icon setter
        /// raises this event.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<ImageSource>> IconChanged

        {

            add { AddHandler(IconChangedEventKey, value); }

            remove { RemoveHandler(IconChangedEventKey, value); }

        }

        /// <summary>
        /// Explicit interface implementation that exposes the base Metadata under the contract's
        /// fully qualified metadata type.
        /// </summary>
        BrariVan.Shell.Contracts.Modularity.Metadata.ComponentMetadata IMagnetoWindowComponent.Metadata

        {

            get { return Metadata; }

        }

        /// <summary>
        /// Used only as an identity key into the base event handler list, so any unique object
        /// instance works.
        /// </summary>
        private static readonly object IconChangedEventKey = new object();

        /// <summary>
        /// The keys are the attached tabs. Their count drives single-tab badge mirroring, the
        /// IsSingleComponent flags, title editing rules and auto-closing when empty. Each value
        /// keeps the tab's pending addition task and its handler subscription for later Initialize
        /// and Remove calls.
        /// </summary>
        private readonly ConcurrentDictionary<IMagnetoTabComponent, ChildComponentDescriptor> _childTabs =

            new ConcurrentDictionary<IMagnetoTabComponent, ChildComponentDescriptor>();

        private readonly IApplicationProxy _applicationProxy;

        private readonly IMagnetoWindow _window;

        private readonly IMagnetoWindowRepository _windowRepository;

        private readonly TaskFactory _backgroundTaskFactory;

        private readonly TaskFactory _uiTaskFactory;

        private readonly IRibbonWindowStatusService _ribbonWindowStatusService;

        private readonly IRibbonWindowLauncherService _ribbonWindowLauncherService;

        /// <summary>
        /// The four flags below are fixed at construction. They gate workspace commands, What's
        /// New, flyout creation and app-launch availability for the lifetime of the component.
        /// </summary>
        private readonly bool _workspacesEnabled;

        private readonly bool _isSecondaryAccount;

        private readonly bool _isAutomationEnabled;

        private readonly bool _isTopMostNavigationEnabled;

        private readonly Availability _availability;

        private readonly SuspendingComponentPart _suspendingPart;

        private readonly SelectionComponentPartAdapter _selectionPart;

        private readonly IChildComponentHandler _compositeComponentCountHandler;

        private readonly ParallelContainerRegionSubject _parallelContainerRegionSubject;

        private readonly IWindowStrategyControllerPart _windowStrategyControllerPart;

        private readonly ForceTitleComponentPart _titlePart;

        private readonly IVisibilityComponentPart _visibilityComponentPart;

        private readonly DelegateCommand _editTitleCommand;

        private readonly DelegateCommand _openRibbonWindowCommand;

        private readonly ILayoutService _layoutService;

        private readonly ISecondaryLoginStatusService _secondaryLoginStatusService;

        private readonly IWindowNavigationStatusService _windowNavigationStatusService;

        private readonly IScreenService _screenService;

        private readonly WhatsNewViewModel? _whatsNewVm;

        /// <summary>
        /// Volatile because it can be read from background tasks, for example via TryGetController,
        /// while being set elsewhere.
        /// </summary>
        private volatile IContentSerializer? _contentSerializer;

        private volatile StateData? _originalContentState;

        private Guid _groupId;

        private ImageSource? _icon;

        private object? _faultedContent;

        /// <summary>
        /// True only while OnClosing is processing tabs. Remove checks it so that losing the last
        /// tab during that loop does not call Close on the window again.
        /// </summary>
        private bool _isClosing;

        private bool _isChanged;

        /// <summary>
        /// Unix time in whole units from DateTimeUnixTime; it is stamped at construction and can be
        /// overwritten by SetOpenedOnTimestamp.
        /// </summary>
        private long _openedOn;

        private int? _pinnedOrder;

        private readonly IFlyoutFactory? _flyoutFactory;

        /// <summary>
        /// A replay buffer of one, so a subscriber that arrives late immediately receives the
        /// latest app-launch value pushed by UpdateIsAppLaunchEnabledState.
        /// </summary>
        private readonly ReplaySubject<bool> _isAppLaunchEnabledSink = new ReplaySubject<bool>(1);

        /// <summary>
        /// Only half of the condition: IsContentSerializationSupported also requires a serializer
        /// to be set.
        /// </summary>
        private bool _isContentSerializationSupported = true;

        /// <summary>
        /// Builds the parts, subscribes to service and window events, and posts the initial UI
        /// setup. The subscriptions made here are the ones removed in OnClosed.
        /// </summary>
        public MagnetoWindowComponent(UiKey componentKey, UiKey regionKey, IApplicationProxy applicationProxy,

            IMagnetoWindow window, ITimer timer, IMagnetoWindowRepository windowRepository,

            IFactory<IMagnetoWindowComponent, TabContainerComponentPartData> partFactory,

            TaskFactory backgroundTaskFactory, TaskFactory uiTaskFactory,

            IRibbonWindowStatusService ribbonWindowStatusService,

            IRibbonWindowLauncherService ribbonWindowLauncherService, ILayoutService layoutService,

            IWhatsNewProvider whatsNewProvider, IWhatsNewImageCache whatsNewImageCache,

            ISecondaryLoginStatusService secondaryLoginStatusService,

            IWindowNavigationStatusService windowNavigationStatusService, IScreenService screenService,

            TaskScheduler taskScheduler, bool workspacesEnabled, bool isSecondaryAccount, bool isAutomationEnabled,

            bool isTopMostNavigationEnabled, bool areGesturesEnabled, IFlyoutFactory flyoutFactory) : base(componentKey,

            regionKey, uiTaskFactory)

        {

            Guard.ArgumentIsNotNull(window, nameof(window));

            Guard.ArgumentIsNotNull(applicationProxy, nameof(applicationProxy));

            Guard.ArgumentIsNotNull(uiTaskFactory, nameof(uiTaskFactory));

            Guard.ArgumentIsNotNull(timer, nameof(timer));

            Guard.ArgumentIsNotNull(windowRepository, nameof(windowRepository));

            Guard.ArgumentIsNotNull(backgroundTaskFactory, nameof(backgroundTaskFactory));

            Guard.ArgumentIsNotNull(layoutService, nameof(layoutService));

            Guard.ArgumentIsNotNull(whatsNewProvider, nameof(whatsNewProvider));

            Guard.ArgumentIsNotNull(secondaryLoginStatusService, nameof(secondaryLoginStatusService));

            Guard.ArgumentIsNotNull(windowNavigationStatusService, nameof(windowNavigationStatusService));

            _applicationProxy = applicationProxy;

            _window = window;

            _windowRepository = windowRepository;

            _backgroundTaskFactory = backgroundTaskFactory;

            _uiTaskFactory = uiTaskFactory;

            _ribbonWindowStatusService = ribbonWindowStatusService;

            _workspacesEnabled = workspacesEnabled;

            _isSecondaryAccount = isSecondaryAccount;

            _isAutomationEnabled = isAutomationEnabled;

            _isTopMostNavigationEnabled = isTopMostNavigationEnabled;

            _windowNavigationStatusService = windowNavigationStatusService;

            _screenService = screenService;

            _layoutService = layoutService;

            _secondaryLoginStatusService = secondaryLoginStatusService;

            _ribbonWindowLauncherService = ribbonWindowLauncherService;

            _parallelContainerRegionSubject = new ParallelContainerRegionSubject(backgroundTaskFactory);

            _availability = new Availability();

            _selectionPart = new SelectionComponentPartAdapter(window);

            _suspendingPart = new SuspendingComponentPart(window, timer);

            // Whether the activation strategy applies is taken from the window at construction
            // time and is not re-read later.
            _windowStrategyControllerPart = new WindowStrategyControllerPart(this, window.ShouldApplyActivationStrategy);

            // For remote clients the position strategy is switched off, so the strategy part does
            // not reposition the window.
            if (window.IsRemoteClient)
            {

                _windowStrategyControllerPart.ShouldApplyPositionStrategy = false;

            }

            _titlePart = new ForceTitleComponentPart();

            _openedOn = DateTimeUnixTime.GetCurrentUnixTime();

            _pinnedOrder = null;

            _flyoutFactory = flyoutFactory;

            // The factory receives this component before the commands and event subscriptions
            // below exist. Its result supplies the child-component handler used by Add, Initialize
            // and Remove, and the visibility part.
            var data = partFactory.Create(this);

            _compositeComponentCountHandler = data.ChildComponentHandler;

            _visibilityComponentPart = data.VisibilityComponentPart;

            // Called only after every part field above has been assigned.
            BindParts();

            // Disabled while a title edit is in progress. BeginEditWindowTitle,
            // CancelEditWindowTitle and ApplyWindowTitle raise CanExecuteChanged so the binding
            // re-evaluates.
            _editTitleCommand = new DelegateCommand(BeginEditWindowTitle, () => !_window.IsEditingTitle);

            // CanExecute reads the live service status, so with FailedToLoad the command can be
            // attached to the window but still be disabled.
            _openRibbonWindowCommand = new DelegateCommand(OpenRibbonWindow,

                () => _ribbonWindowStatusService.Status == RibbonWindowAvailabilityStatus.Available);

            _ribbonWindowStatusService.StatusChanged += RibbonWindowStatusChanged;

            _secondaryLoginStatusService.StateChanged += SecondaryLoginUiStateChanged;

            _windowNavigationStatusService.StatusChanged += IsNavigationEnabledStateChanged;

            _window.IsTopmostSafeChanged += IsTopmostChanged;

            // Invoked once by hand so the window and the What's New view model start with the
            // current navigation status instead of waiting for the first event.
            IsNavigationEnabledStateChanged();

            var openWhatsNewWindowCommand = new DelegateCommand(OpenWhatsNewWindow);

            // What's New exists only for workspace-enabled primary accounts. Everywhere else
            // _whatsNewVm stays null and the null-conditional calls below skip it.
            if (_workspacesEnabled && !_isSecondaryAccount)

            {

                _whatsNewVm = new WhatsNewViewModel(whatsNewProvider, whatsNewImageCache, ComponentKey, taskScheduler,

                    _uiTaskFactory);

                // Binding is posted to the UI thread because it touches the window's visual state.
                _uiTaskFactory.StartNew(() =>

                {

                    _window.BindWhatsNewVm(_whatsNewVm);

                    _window.SetWhatsNewCommand(openWhatsNewWindowCommand);

                });

            }

            _uiTaskFactory.StartNew(() => { _window.AreGesturesEnabled = areGesturesEnabled; });

        }

        /// <summary>
        /// Returns a copied list, so callers can enumerate it while tabs are added or removed
        /// concurrently.
        /// </summary>
        public IEnumerable<IMagnetoTabComponent> Children

        {

            get { return _childTabs.Keys.ToList(); }

        }

        public IEnumerable<UiKey> TabIds

        {

            get { return _childTabs.Keys.Select(c => c.ComponentKey).ToArray(); }

        }

        public IMagnetoWindow Window

        {

            get { return _window; }

        }

        public IntPtr WindowHandle

        {

            get { return _window.Handle; }

        }

        public override ITitleComponentPart TitlePart

        {

            get { return _titlePart; }

        }

        /// <summary>
        /// The window object itself implements activation, controlled size, close, content, input
        /// and enable, so these getters all return _window.
        /// </summary>
        public override IActivationComponentPart ActivationPart

        {

            get { return _window; }

        }

        public override IVisibilityComponentPart VisibilityPart

        {

            get { return _visibilityComponentPart; }

        }

        public override IControlledSizeComponentController ControlledSizeController

        {

            get { return _window; }

        }

        public override ICloseComponentPart ClosePart

        {

            get { return _window; }

        }

        public override ISelectionComponentPart SelectionPart

        {

            get { return _selectionPart; }

        }

        public override ISuspendingComponentPart SuspendingPart

        {

            get { return _suspendingPart; }

        }

        public override IContentComponentPart ContentPart

        {

            get { return _window; }

        }

        public override IInputComponentPart InputPart

        {

            get { return _window; }

        }

        public override IAvailability Availability

        {

            get { return _availability; }

        }

        public override IEnableComponentPart EnablePart

        {

            get { return _window; }

        }

        /// <summary>
        /// The setter, like those of FaultedContent and OriginalContentState, first runs the base
        /// ValidateIsFrozen check before storing the value.
        /// </summary>
        public IContentSerializer ContentSerializer

        {

            get { return _contentSerializer; }

            set

            {

                ValidateIsFrozen();

                _contentSerializer = value;

            }

        }

        public bool IsContentSerializationSupported

        {

            // Both conditions must hold. For example, the flag left at true with no serializer
            // assigned still yields false.
            get { return _contentSerializer != null && _isContentSerializationSupported; }

            set { _isContentSerializationSupported = value; }

        }

        public object? FaultedContent

        {

            get { return _faultedContent; }

            set

            {

                ValidateIsFrozen();

                _faultedContent = value;

            }

        }

        public StateData? OriginalContentState

        {

            get { return _originalContentState; }

            set

            {

                ValidateIsFrozen();

                _originalContentState = value;

            }

        }

        public Guid GroupId

        {

            get { return _groupId; }

            set { _groupId = value; }

        }

        public bool IsGroupMovingEnabled

        {

            // The group and resize accessors go through the base SafeExecute helper rather than
            // touching the window directly.
            get { return SafeExecute(() => Window.IsGroupMovingEnabled); }

        }

        public bool IsGrouped

        {

            get { return SafeExecute(() => Window.IsGrouped); }

        }

        public bool IsGroupMoving

        {

            get { return SafeExecute(() => Window.IsGroupMoving); }

        }

        public ResizeMode ResizeMode

        {

            get { return SafeExecute(() => Window.ResizeMode); }

            set { SafeExecute(() => Window.ResizeMode = value); }

        }

        public ImageSource? Icon

        {

            get { return _icon; }

            set

            {

                var prevValue = _icon;

                // Reference comparison: assigning the same instance raises nothing, while an equal
                // but distinct image instance still raises IconChanged.
                if (!ReferenceEquals(prevValue, value))

                {

                    _icon = value;

                    RaiseEvent(IconChangedEventKey,

                        new PropertyChangedEventArgs<ImageSource?>(prevValue, value));

                }

            }

        }

        /// <summary>
        /// Reflects the title part's forced flag, which SetTitleOverride, ApplyWindowTitle and
        /// SetState can set and ClearTitleOverrideFlag clears.
        /// </summary>
        public bool IsTitleOverriden

        {

            get { return _titlePart.IsTitleForced; }

        }

        public void SetTitleOverride(string title)

        {

            _titlePart.ForceTitle(title);

        }

        public void ClearTitleOverrideFlag()

        {

            _titlePart.ClearForceFlag();

        }

        public event EventHandler IsTitleOverridenChanged

        {

            add { _titlePart.IsTitleForcedChanged += value; }

            remove { _titlePart.IsTitleForcedChanged -= value; }

        }

        public long OpenedOn

        {

            get { return _openedOn; }

        }

        public int? PinnedOrder

        {

            get { return _pinnedOrder; }

        }

        public bool IsChanged

        {

            get { return _isChanged; }

        }

        public void SetOpenedOnTimestamp(long openedOn)

        {

            _openedOn = openedOn;

        }

        public void SetPinnedOrder(int? pinnedOrder)

        {

            _pinnedOrder = pinnedOrder;

        }

        /// <summary>
        /// Every call is logged, but the event fires only on an actual change. Going from false to
        /// true raises the event with (false, true); setting true again only logs.
        /// </summary>
        public void SetWindowChangedFlag(bool isChanged, string description)

        {

            Logger.InfoFormat("Setting changed flag for window ['{0}'] to state: {1} (previous state was {2}). {3}",

                ComponentKey, isChanged, _isChanged, description);

            if (_isChanged != isChanged)

            {

                var prevValue = _isChanged;

                _isChanged = isChanged;

                RaiseEvent(WindowChangedStateChanged,

                    new PropertyChangedEventArgs<bool>(prevValue, isChanged));

            }

        }

        public void RefreshTitle()

        {

            _titlePart.RefreshTitle();

        }

        public IWindowStrategyControllerPart WindowStrategyControllerPart

        {

            get { return _windowStrategyControllerPart; }

        }

        public IObservable<bool> IsAppLaunchEnabledSink

        {

            get { return _isAppLaunchEnabledSink; }

        }

        public void SetIsGrouped(bool isGrouped)

        {

            SafeExecute(() => Window.IsGrouped = isGrouped);

        }

        public event EventHandler<CancelEventArgs>? BeforeClosing;

        /// <summary>
        /// Resolution order matters. The listed interfaces are answered first, all by the window
        /// itself except the serializer and strategy part. Only then is the base asked, and finally
        /// any other interface the window happens to implement.
        /// </summary>
        public override bool TryGetController<TController>(out TController? controller) where TController : class

        {

            if (typeof(TController) == typeof(IWindow))

            {

                controller = (TController)(object)_window;

                return true;

            }

            if (typeof(TController) == typeof(IRibbonController))

            {

                controller = (TController)(object)_window;

                return true;

            }

            if (typeof(TController) == typeof(ISafeWindowController))

            {

                controller = (TController)(object)_window;

                return true;

            }

            if (typeof(TController) == typeof(IForceCloseController))

            {

                controller = (TController)(object)_window;

                return true;

            }

            if (typeof(TController) == typeof(IClosingProtocolController))

            {

                controller = (TController)(object)_window;

                return true;

            }

            // The serializer is optional, so this case reports false when none is set instead of
            // falling through to the base lookup.
            if (typeof(TController) == typeof(IContentSerializer))

            {

                controller = (TController)(object)_contentSerializer;

                return controller != null;

            }

            if (typeof(TController) == typeof(IWindowStrategyControllerPart))

            {

                controller = (TController)(object)WindowStrategyControllerPart;

                return controller != null;

            }

            if (base.TryGetController(out controller))

                return true;

            // Last resort: any interface the window instance implements is handed out, even one
            // not listed above.
            controller = _window as TController;

            return controller != null;

        }

        /// <summary>
        /// Throwing counterpart of TryGetController, for callers that treat a missing controller as
        /// an error.
        /// </summary>
        public TController GetController<TController>() where TController : class

        {

            TController? controller;

            if (!TryGetController(out controller))

            {

                throw new NotSupportedException(

                    $"Component doesn't provide controller of type [{typeof(TController)}]");

            }

            return controller;

        }

        /// <summary>
        /// GetState reads many window properties, so it runs as a task on the base class's
        /// TaskFactory rather than on the caller's thread.
        /// </summary>
        public Task<MagnetoWindowComponentState> GetStateAsync()

        {

            return TaskFactory.StartNew(GetState);

        }

        public Task SetStateAsync(MagnetoWindowComponentState tabContainerState)

        {

            Guard.ArgumentIsNotNull(tabContainerState, nameof(tabContainerState));

            // The state is passed as the task's state object, and SetState casts it back.
            return TaskFactory.StartNew(SetState, tabContainerState);

        }

        public IDisposable Subscribe(IContainerRegionObserver observer)

        {

            return _parallelContainerRegionSubject.Subscribe(observer);

        }

        /// <summary>
        /// Order: attach the tab, notify the window, then register it with the child handler, which
        /// returns a subscription and a processing task. The region subject hears of the tab only
        /// after that task completes. The returned task completes when the region subject has
        /// handled the addition.
        /// </summary>
        public Task Add(IMagnetoTabComponent component)

        {

            component.OnAttachToWindowComponent(this);

            _window.OnTabAdded(component);

            Task additionProcessingTask;

            var componentSubscription =
                _compositeComponentCountHandler.OnComponentAdded(component, out additionProcessingTask);

            var regionAdditionTask = additionProcessingTask.ContinueSynchronouslyWith(_ =>

            {

                // Wait rethrows a fault from the handler's processing, so the region addition is
                // skipped and the returned task faults.
                _.Wait();

                return _parallelContainerRegionSubject.OnComponentAdded(component);

            }, _backgroundTaskFactory.Scheduler).Unwrap(_backgroundTaskFactory.Scheduler);

            var newDescriptor = new ChildComponentDescriptor(regionAdditionTask, componentSubscription);

            // If the component is already a key, TryAdd keeps the earlier descriptor and this new
            // subscription is not stored.
            _childTabs.TryAdd(component, newDescriptor);

            // Recomputed after the dictionary changes, so every tab's IsSingleComponent reflects
            // the new count.
            UpdateContainerState();

            // Workspace commands and status-driven button states are re-applied on the UI thread
            // after each addition. When workspaces are disabled, the title and share commands are
            // set to null.
            _uiTaskFactory.StartNew(() =>

            {

                _window.EditTitleCommand = _workspacesEnabled ? _editTitleCommand : null;

                _window.TitleEditConfirmedCommand = _workspacesEnabled

                    ? new DelegateCommand<string>(ConfirmEditWindowTitle)

                    : null;

                _window.TitleEditCanceledCommand = _workspacesEnabled ? new DelegateCommand(CancelEditWindowTitle) :

                    null;

                _window.ShareLayoutCommand = _workspacesEnabled ? new DelegateCommand(ShareLayout, () => IsActive) :

                    null;

                UpdateOpenRibbonWindowButtonState(_ribbonWindowStatusService.Status);

                UpdateIsAppLaunchEnabledState();

                _window.SecondaryLoginStatus = _secondaryLoginStatusService.State;

                // The count is read when the UI task runs, not when Add was called. With exactly
                // one tab the window mirrors that tab's badge. Once a second tab arrives, all
                // badge listeners are removed and the badge is cleared; removing a handler that
                // was never added has no effect.
                if (_childTabs.Count == 1)

                {

                    _window.Badge = component.Badge;

                    SubscribeBadgeChange(component);

                }

                else

                {

                    foreach (var item in _childTabs.Keys)

                    {

                        UnSubscribeBadgeChange(item);

                    }

                    _window.Badge = null;

                }

            });

            return regionAdditionTask;

        }

        private void SubscribeBadgeChange(IMagnetoTabComponent component)

        {

            component.BadgeChanged += OnTabBadgeChanged;

        }

        private void UnSubscribeBadgeChange(IMagnetoTabComponent component)

        {

            component.BadgeChanged -= OnTabBadgeChanged;

        }

        /// <summary>
        /// Tab badge events may arrive off the UI thread, so the window update is posted through
        /// the UI task factory.
        /// </summary>
        private void OnTabBadgeChanged(object sender, PropertyChangedEventArgs<ITabBadge?> e)

        {

            _uiTaskFactory.StartNew(() => { _window.Badge = e.NewValue; });

        }

        public bool HasTab(UiKey tabId)

        {

            return _childTabs.Keys.Any(t => t.ComponentKey == tabId);

        }

        public string GetTitle()

        {

            return _window.TitleSafe;

        }

        /// <summary>
        /// Runs the same command the What's New button would, with no parameter.
        /// </summary>
        public void OpenWhatsNewWindowAutomation()

        {

            _window.OpenWhatsNewCommand.Execute(null);

        }

        /// <summary>
        /// Both drop notifications raise their event and then reload What's New content, which is
        /// skipped when the feature is off.
        /// </summary>
        public void OnWindowDropIn(UiKey droppedInWindowKey, UiKey[] movedTabIds)

        {

            RaiseEvent(WindowDroppedIn, new DropWindowEventArgs(droppedInWindowKey, movedTabIds));

            _whatsNewVm?.Load();

        }

        public void OnWindowDropOut(UiKey droppedOutWindowKey, UiKey[] movedTabIds)

        {

            RaiseEvent(WindowDroppedOut, new DropWindowEventArgs(droppedOutWindowKey, movedTabIds));

            _whatsNewVm?.Load();

        }

        public event EventHandler<DropWindowEventArgs>? WindowDroppedIn;

        public event EventHandler<DropWindowEventArgs>? WindowDroppedOut;

        public event EventHandler<PropertyChangedEventArgs<bool>>? WindowChangedStateChanged;

        private void RibbonWindowStatusChanged(RibbonWindowAvailabilityStatus ribbonWindowAvailabilityStatus)

        {

            _uiTaskFactory.StartNew(() =>

            {

                UpdateOpenRibbonWindowButtonState(ribbonWindowAvailabilityStatus);

            });

        }

        /// <summary>
        /// The view model flag is set on the caller's thread, while the window property update is
        /// posted to the UI thread.
        /// </summary>
        private void IsNavigationEnabledStateChanged()

        {

            if (_whatsNewVm != null)

            {

                _whatsNewVm.IsEnabled = _windowNavigationStatusService.IsEnabled;

            }

            _uiTaskFactory.StartNew(UpdateIsNavigationEnabledState);

        }

        private void IsTopmostChanged(object sender, PropertyChangedEventArgs<bool> e)

        {

            _uiTaskFactory.StartNew(UpdateIsAppLaunchEnabledState);

        }

        private void SecondaryLoginUiStateChanged(SecondaryLoginStatusDto secondaryLoginUiState)

        {

            _uiTaskFactory.StartNew(() => { _window.SecondaryLoginStatus = secondaryLoginUiState; });

        }

        /// <summary>
        /// Runs on the UI thread because every caller posts it there. IsRibbonWindowLoaded is false
        /// only while StillLoading. With FailedToLoad or StillLoading the command is still
        /// attached, but its CanExecute stays false until Available. Unavailable detaches it.
        /// </summary>
        private void UpdateOpenRibbonWindowButtonState(RibbonWindowAvailabilityStatus ribbonWindowAvailabilityStatus)

        {

            _window.NewApplicationsButtonTooltip = GetOpenRibbonWindowTooltipForStatus(ribbonWindowAvailabilityStatus);

            _window.IsRibbonWindowLoaded = ribbonWindowAvailabilityStatus != RibbonWindowAvailabilityStatus.StillLoading;

            if (_workspacesEnabled && !_isSecondaryAccount && ribbonWindowAvailabilityStatus !=

                RibbonWindowAvailabilityStatus.Unavailable)

            {

                _window.SetNewApplicationsCommand(_openRibbonWindowCommand);

                _openRibbonWindowCommand.RaiseCanExecuteChanged();

            }

            else

            {

                _window.SetNewApplicationsCommand(null);

            }

        }

        private void UpdateIsNavigationEnabledState()

        {

            _window.IsNavigationEnabled = _windowNavigationStatusService.IsEnabled;

        }

        /// <summary>
        /// Launching is allowed unless the window is topmost and topmost navigation is disabled.
        /// For example, a topmost window with the flag off yields false, and that value is also
        /// pushed to the replay sink.
        /// </summary>
        private void UpdateIsAppLaunchEnabledState()

        {

            var isAppLaunchEnabled = _isTopMostNavigationEnabled || !_window.IsTopmost;

            _window.IsAppLaunchEnabled = isAppLaunchEnabled;

            _isAppLaunchEnabledSink.OnNext(isAppLaunchEnabled);

        }

        /// <summary>
        /// StillLoading, FailedToLoad and Available get tooltip text, Unavailable gets none, and
        /// any other value throws.
        /// </summary>
        private static string? GetOpenRibbonWindowTooltipForStatus(RibbonWindowAvailabilityStatus status)

        {

            switch (status)

            {

                case RibbonWindowAvailabilityStatus.StillLoading:

                    return "Ribbon Window Is Loading";

                case RibbonWindowAvailabilityStatus.Unavailable:

                {

                    return null;

                }

                case RibbonWindowAvailabilityStatus.FailedToLoad:

                    return "Ribbon Window Failed To Load. Please Try To Restart LanriTia.";

                case RibbonWindowAvailabilityStatus.Available:

                    return "Open New Application View";

                default:

                    throw new ArgumentOutOfRangeException(nameof(status), status, null);

            }

        }

        /// <summary>
        /// Requires a prior Add, otherwise it throws. It waits for that addition's task, attaches
        /// the tab's view, then lets the handler and finally the region subject initialize it, all
        /// on the background scheduler. Each Wait propagates an earlier fault, so later steps are
        /// skipped.
        /// </summary>
        public Task Initialize(IMagnetoTabComponent component)

        {

            ChildComponentDescriptor childComponentDescriptor;

            if (!_childTabs.TryGetValue(component, out childComponentDescriptor))

            {

                throw new InvalidOperationException("Component was not added.");

            }

            return childComponentDescriptor.AdditionHandlingTask.ContinueSynchronouslyWith(additionTask =>

            {

                additionTask.Wait();

                component.ComponentView.Attach();

                return _compositeComponentCountHandler.OnComponentInitialized(component);

            }, _backgroundTaskFactory.Scheduler)

                .Unwrap(_backgroundTaskFactory.Scheduler)

                .ContinueWith(onInitTask =>

                {

                    onInitTask.Wait();

                    return _parallelContainerRegionSubject.OnComponentInitialized(component);

                }, _backgroundTaskFactory.Scheduler)

                .Unwrap(_backgroundTaskFactory.Scheduler);

        }

        /// <summary>
        /// A component that is not present is ignored and an already-completed task is returned.
        /// Otherwise the dictionary, single-tab flags, tab and window are updated first, and the
        /// badge update, subscription disposal, view detach and region notification are chained
        /// afterwards.
        /// </summary>
        public Task Remove(IMagnetoTabComponent component)

        {

            ChildComponentDescriptor childComponentDescriptor;

            if (_childTabs.TryRemove(component, out childComponentDescriptor))

            {

                UpdateContainerState();

                Logger.DebugFormat(

                    "MagnetoWindowTabContainerComponent. Removing tab {2}-{3} from {0}-{1}",

                    ComponentKey, Metadata.FactoryKey, component.ComponentKey, component.Metadata.FactoryKey);

                component.OnAttachToWindowComponent(null);

                _window.OnTabRemoved(component);

                // The scheduler extension gets the badge update and cleanup chain onto the UI
                // scheduler, and the unwrapped continuation returns to the background scheduler.
                return _uiTaskFactory.Scheduler.TryStartSynchronously(() =>
                {

                    UnSubscribeBadgeChange(component);

                    // Same badge rule as Add: when one tab remains, its badge is mirrored and
                    // followed. Otherwise listeners are dropped and the badge is cleared.
                    if (_childTabs.Count == 1)
                    {

                        var remainingComponent = _childTabs.Keys.SingleOrDefault();

                        if (remainingComponent != null)
                        {

                            _window.Badge = remainingComponent.Badge;

                            SubscribeBadgeChange(remainingComponent);

                        }

                    }

                    else
                    {

                        foreach (var item in _childTabs.Keys)
                        {

                            UnSubscribeBadgeChange(item);

                        }

                        _window.Badge = null;

                    }

                    // Removing the last tab outside OnClosing closes the window. In that branch
                    // the subscription is not disposed and the region subject is not told about
                    // the removal.
                    if (_childTabs.Count == 0 && !_isClosing)

                    {

                        Logger.DebugFormat(

                            "MagnetoWindowTabContainerComponent. Last tab {2}-{3} removed from {0}-{1}",

                            ComponentKey, Metadata.FactoryKey, component.ComponentKey,
                            component.Metadata.FactoryKey);
                        _window.Close();

                        return ThreadingExtensions.TrueTask;

                    }

                    // The subscription must finish disposing before the view is detached and the
                    // region subject is notified; Wait propagates a disposal fault.
                    return childComponentDescriptor.ComponentSubscription.DisposeAsync()
                        .ContinueSynchronouslyWith(t =>
                        {

                            t.Wait();
                            component.ComponentView.Detach();
                            return _parallelContainerRegionSubject.OnComponentRemoved(component);

                        }, _backgroundTaskFactory.Scheduler)
                        .Unwrap(_backgroundTaskFactory.Scheduler);
                }).Unwrap(_backgroundTaskFactory.Scheduler)
                .ContinueWith(t =>
                {

                    // A fault is logged here, and Wait then rethrows it so the task returned to
                    // the caller still faults.
                    if (t.Exception != null)

                    {

                        Logger.ErrorFormat(

                            "MagnetoWindowTabContainerComponent. Error occurred while removing tab {2}-{3} from {0}-{1}",

                            ComponentKey, Metadata.FactoryKey, component.ComponentKey, component.Metadata.FactoryKey);

                    }

                    t.Wait();

                }, _backgroundTaskFactory.Scheduler);

            }
            return ThreadingExtensions.TrueTask;

        }

        /// <summary>
        /// Marks every tab as single or not based on the current count. With two tabs both get
        /// false; after one is removed the remaining tab gets true.
        /// </summary>
        private void UpdateContainerState()

        {

            var hasOnlyOneTab = _childTabs.Count == 1;

            var containerComponentDatas = _childTabs.Keys.ToArray();

            foreach (var containerComponentData in containerComponentDatas)

            {

                containerComponentData.IsSingleComponent = hasOnlyOneTab;

            }

        }

        /// <summary>
        /// BeforeClosing listeners may cancel, but only when tabs exist and the close is not
        /// forced. Once shutdown has started it returns before asking tabs or calling the base.
        /// Otherwise every tab is asked, and approved tabs are destroyed immediately.
        /// </summary>
        protected override void OnClosing(CancelEventArgs arguments)
        {

            if (_childTabs.Count != 0)
            {

                if (!_window.CloseForced)
                {

                    RaiseEvent(BeforeClosing, arguments);

                }

            }

            if (!arguments.Cancel)
            {

                Logger.DebugFormat("MagnetoWindowTabContainerComponent.OnClosing {0}-{1}", ComponentKey, Metadata.FactoryKey);

                if (_applicationProxy.HasShutdownStarted)
                {

                    return;
                }

                _isClosing = true;

                try
                {

                    // Aggregate keeps visiting tabs after a refusal. If tab A approves and B
                    // refuses, A is still destroyed, any later tabs are still asked, and Cancel
                    // ends up true.
                    var approved = _childTabs.Keys.ToArray().Aggregate(true, (current, tab) =>
                    {

                        if (!_applicationProxy.HasShutdownStarted)
                        {

                            // A forced close approves the tab even when its own OnClosing returned
                            // false.
                            var tabClosingApproved = tab.OnClosing() || _window.CloseForced;

                            if (tabClosingApproved)
                            {

                                if (!_applicationProxy.HasShutdownStarted)

                                {

                                    tab.Destroy();

                                }

                            }

                            return current && tabClosingApproved;

                        }

                        // If shutdown begins partway through, the remaining tabs count as approved
                        // without being asked.
                        return true;

                    });

                    arguments.Cancel = !approved;

                    base.OnClosing(arguments);

                }

                catch (Win32Exception)
                {

                    // Win32 errors are swallowed only once shutdown has started; otherwise they
                    // propagate like any other exception after _isClosing is reset.
                    if (!_applicationProxy.HasShutdownStarted)
                    {

                        throw;

                    }

                }

                catch (Exception ex)
                {

                    Logger.ErrorFormat("MagnetoWindowTabContainerComponent.OnClosing failed {0}-{1}", ex, ComponentKey, Metadata.FactoryKey);

                    throw;

                }

                finally
                {

                    _isClosing = false;

                }

            }

            Logger.DebugFormat("MagnetoWindowTabContainerComponent.OnClosing approved {2} {0}-{1}", ComponentKey,

                Metadata.FactoryKey, !arguments.Cancel);

        }

        /// <summary>
        /// Tears down in order: the child handler, every service and window subscription, the
        /// What's New view model and the sink, then destroys any tabs still attached, and finally
        /// runs the base close and Destroy.
        /// </summary>
        protected override void OnClosed(EventArgs arguments)

        {

            Logger.DebugFormat("MagnetoWindowTabContainerComponent.OnClosed {0}-{1}", ComponentKey, Metadata.FactoryKey);

            _compositeComponentCountHandler.Dispose();

            _ribbonWindowStatusService.StatusChanged -= RibbonWindowStatusChanged;

            _secondaryLoginStatusService.StateChanged -= SecondaryLoginUiStateChanged;

            _windowNavigationStatusService.StatusChanged -= IsNavigationEnabledStateChanged;

            _window.IsTopmostSafeChanged -= IsTopmostChanged;

            _whatsNewVm?.Dispose();

            _isAppLaunchEnabledSink.Dispose();

            var tabs = _childTabs.Keys.ToArray();

            foreach (var tab in tabs)

            {

                tab.Destroy();

            }

            base.OnClosed(arguments);

            Destroy();

            Logger.DebugFormat("MagnetoWindowTabContainerComponent {0}-{1} was destroyed", ComponentKey,

                Metadata.FactoryKey);

        }

        /// <summary>
        /// Keeps the repository's active flag in step, and GetState later reads the last-active
        /// value from it.
        /// </summary>
        protected override void OnIsActiveChanged(PropertyChangedEventArgs<bool> arguments)

        {

            base.OnIsActiveChanged(arguments);

            _windowRepository.SetIsActive(ComponentKey, arguments.NewValue);

        }

        /// <summary>
        /// A Normal window reports its live position and size. When minimized or maximized, the
        /// restore bounds are used so that restoring brings back the normal-size rectangle.
        /// </summary>
        private MagnetoWindowComponentState GetState()
        {

            var windowRestoreBounds = _window.WindowState == WindowState.Normal
                ? new Rect(_window.Left, _window.Top, _window.Width, _window.Height)
                : GetWindowRestoreBoundsSafe();

            var isLastActive = _windowRepository.GetIsLastActive(ComponentKey);

            return new MagnetoWindowComponentState(windowRestoreBounds.Left, windowRestoreBounds.Top,
                windowRestoreBounds.Width, windowRestoreBounds.Height, isLastActive, _window.WindowState, GroupId,
                _window.Title, _window.ShouldSkipSplashOnRestore, IsTitleOverriden, _isChanged, _openedOn, _pinnedOrder,
                _window.IsTopmost);

        }

        /// <summary>
        /// If RestoreBounds throws, a warning is logged and a fixed 800 by 600 rectangle at the
        /// origin is returned instead.
        /// </summary>
        private Rect GetWindowRestoreBoundsSafe()
        {

            try
            {

                return _window.RestoreBounds;

            }

            catch (Exception ex)
            {

                Logger.WarnFormat("Failed to get restore bounds of a window. Id: '{0}', Title: '{1}'", ex, ComponentKey,
                    Title);

                var default_restore_bounds = new Rect(0, 0, 800, 600);

                return default_restore_bounds;

            }

        }

        /// <summary>
        /// Restores title, location, size, window state, splash flag and group. The changed flag,
        /// opened time, pinned order, topmost flag and last-active value in the state are not
        /// applied here.
        /// </summary>
        private void SetState(object value)

        {

            var state = (MagnetoWindowComponentState)value;

            // A forced title is re-forced so it survives later refreshes. Otherwise the base Title
            // is set; either way the window title is also assigned directly below.
            if (state.IsTitleOverriden)

            {

                _titlePart.ForceTitle(state.Title);

            }

            else

            {

                Title = state.Title;

            }

            _window.Location = new Point(state.Left, state.Top);

            _window.SetLayoutSize(new Size(state.Width, state.Height));

            _window.Title = state.Title;

            _window.WindowState = state.WindowState;

            _window.ShouldSkipSplashOnRestore = state.ShouldSkipSplashOnRestore;

            GroupId = state.Group;

        }

        /// <summary>
        /// Passes the window and button rectangles plus this component, and the launcher service
        /// decides where the ribbon window appears.
        /// </summary>
        private void OpenRibbonWindow()

        {

            var windowRect = _window.GetRectangle();

            var newApplicationButtonRect = _window.NewApplicationsButton.GetRectangle();

            var requestDto = new NewRibbonWindowLaunchContextRequestDto(windowRect, newApplicationButtonRect, this);

            _ribbonWindowLauncherService.ShowRibbonWindow(requestDto);

        }

        /// <summary>
        /// Reached only through the command registered when _whatsNewVm was created. The popup is
        /// placed below the button, with its left edge half its width left of the button's left
        /// edge. It is then shifted left if it overflows the screen's working area, and clamped to
        /// the area's left edge.
        /// </summary>
        private void OpenWhatsNewWindow()

        {

            var whatsNewButtonRect = _window.WhatsNew.GetRectangle();

            var windowWorkingArea = _screenService.GetScreenWorkingAreaFromWindow(_window.Handle);

            var whatsNewWindow = new WhatsNewWindow() { DataContext = _whatsNewVm };

            _whatsNewVm!.StartLoadingImages();

            whatsNewWindow.Left = whatsNewButtonRect.Left - (whatsNewWindow.Width / 2);

            whatsNewWindow.Top = whatsNewButtonRect.Bottom;

            var windowRight = whatsNewWindow.Left + whatsNewWindow.Width;

            // For example, with the button at left 1000 and a popup width of 400, Left becomes 800
            // and the right edge 1200. A working-area right of 1100 then moves Left to 700.
            if ((windowRight) > windowWorkingArea.Right)

            {

                whatsNewWindow.Left = whatsNewWindow.Left - (windowRight - windowWorkingArea.Right);

            }

            if (whatsNewWindow.Left < windowWorkingArea.Left)

            {

                whatsNewWindow.Left = windowWorkingArea.Left;

            }

            // When automation is enabled, a flyout with the same view model is also created, and
            // the window is shown as well.
            if (_isAutomationEnabled)

            {

                var flyoutViewModel = new FlyoutViewModel(_whatsNewVm.FlyoutTitle,

                    (Shape)System.Windows.Application.Current.Resources["ContextHelpIcon"], _whatsNewVm, null, false);

                _flyoutFactory!.Create(flyoutViewModel);

            }

            whatsNewWindow.Show();

        }

        /// <summary>
        /// Editing starts only on the active window; otherwise the command does nothing.
        /// </summary>
        private void BeginEditWindowTitle()

        {

            if (!_window.IsActive)

            {

                return;

            }

            _window.IsEditingTitle = true;

            _editTitleCommand.RaiseCanExecuteChanged();

        }

        private void CancelEditWindowTitle()

        {

            _window.IsEditingTitle = false;

            _editTitleCommand.RaiseCanExecuteChanged();

        }

        /// <summary>
        /// A blank title is applied only when the window holds a single tab; with several tabs the
        /// edit is cancelled. A non-blank title goes through the layout service. A null result
        /// cancels, otherwise the returned name is applied on the UI scheduler. A faulted rename
        /// rethrows from Result inside that continuation.
        /// </summary>
        private void ConfirmEditWindowTitle(string? newTitle)

        {

            if (string.IsNullOrWhiteSpace(newTitle))

            {

                if (_childTabs.Count == 1)

                {

                    ApplyWindowTitle(newTitle);

                }

                else

                {

                    CancelEditWindowTitle();

                }

            }

            else

            {

                _layoutService.RenameWindow(ComponentKey, newTitle!).ContinueWith(t =>

                {

                    var result = t.Result;

                    if (result == null)

                    {

                        CancelEditWindowTitle();

                    }

                    else

                    {

                        ApplyWindowTitle(result);

                    }

                }, _uiTaskFactory.Scheduler);

            }

        }

        /// <summary>
        /// Ends editing, forces the title on the window and, when exactly one tab exists, also sets
        /// that tab's title override.
        /// </summary>
        public void ApplyWindowTitle(string? title)

        {

            _window.IsEditingTitle = false;

            _editTitleCommand.RaiseCanExecuteChanged();

            _titlePart.ForceTitle(title);

            if (_childTabs.Count == 1)

            {

                _childTabs.First().Key.SetTitleOverride(title);

            }

        }

        /// <summary>
        /// IsActive is checked again at execution time, in addition to the command's CanExecute.
        /// </summary>
        private void ShareLayout()

        {

            if (IsActive)

            {

                _layoutService.ShareLayout(ComponentKey);

            }

        }

        /// <summary>
        /// Pairs a tab's addition task, awaited by Initialize, with the handler subscription that
        /// Remove disposes before detaching the view.
        /// </summary>
        private class ChildComponentDescriptor

        {

            private readonly Task _additionHandlingTask;

            private readonly IAsyncDisposable _componentSubscription;

            public ChildComponentDescriptor(Task additionHandlingTask, IAsyncDisposable componentSubscription)

            {

                _additionHandlingTask = additionHandlingTask;

                _componentSubscription = componentSubscription;

            }

            public Task AdditionHandlingTask

            {

                get { return _additionHandlingTask; }

            }

            public IAsyncDisposable ComponentSubscription

            {

                get { return _componentSubscription; }

            }

        }

    }
}
