/*
 * Implements one tab hosted inside a Magneto window container. It holds the tab's window-level
 * settings (size limits, icon, buttons, flashing, ownership, serialization) and raises change
 * events for them. The constructor builds small component parts around the view and the container,
 * and those parts carry the tab's behaviour. Controller lookups try a list of types forwarded to
 * the container first, then a few local answers, then the base class, and finally the view.
 * Closing runs from the close part's veto check into Destroy, which removes the tab while pumping
 * the dispatcher; OnAttachToWindowComponent rewires suspension and the window observable when the
 * tab moves.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Common.Logging;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Core.Modularity;
using BrariVan.Shell.Core.Modularity.Controllers;
using GarlaTro.UI.Contracts.Constants;
using GarlaTro.UI.Contracts.Modularity;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Contracts.Modularity.Controllers.Badges;
using GarlaTro.UI.Contracts.Modularity.Controllers.Menu;
using GarlaTro.UI.Contracts.Modularity.Controllers.TabStatusColor;
using GarlaTro.UI.Contracts.StateSerialization;
using GarlaTro.UI.Layout;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.Modularity.ComponentFactories;
using GarlaTro.UI.Modularity.ComponentParts;
using GarlaTro.UI.Modularity.Components;
using GarlaTro.UI.Modularity.RegionAdapters;
using GarlaTro.UI.Utility;
using GarlaTro.UI.Windows;
using GarlaTro.UI.WinAPI;
using BrariVan.Toolbar.WebBrowsers.LightweightPopup.Helpers;

namespace GarlaTro.Magneto.UI.Windows
{
    internal sealed class MagnetoTabComponent : BaseViewComponent, IMagnetoTabComponent
    {
        #region Fields

        /// <summary>
        /// Shared by all instances and by the nested activation part; OnClosing logs its start, its
        /// approval and any failure through it.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger("GarlaTro");

        /// <summary>
        /// Each key is a distinct object instance that names one event in the handler store behind
        /// AddHandler, RemoveHandler and the keyed RaiseEvent overload. Only reference identity
        /// matters, so no two events may share a key.
        /// </summary>
        private static readonly object IconChangedEventKey = new object();
        private static readonly object ViewButtonsChangedEventKey = new object();
        private static readonly object SizeChangedEventKey = new object();
        private static readonly object MinSizeChangedEventKey = new object();
        private static readonly object MaxSizeChangedEventKey = new object();
        private static readonly object CanBeClosedChangedEventKey = new object();
        private static readonly object ContentSizeChangedEventKey = new object();
        private static readonly object ShowMaximizedChangedEventKey = new object();

        /// <summary>
        /// The view plays several roles: it is returned as the selection and input parts, it
        /// answers IContentComponentPart lookups, and it is the last fallback in TryGetController.
        /// </summary>
        private readonly IMagnetoWindowTabComponentView _componentView;
        private readonly IUiRegionAdapter _regionAdapter;
        /// <summary>
        /// UI-side factory: it is exposed as TaskFactory, the activation part runs its view work
        /// through it, and its scheduler drives the thread-safe content decorator.
        /// </summary>
        private readonly TaskFactory _uiTaskFactory;
        /// <summary>
        /// Its scheduler runs the continuations of region moves and the continuation that ends the
        /// nested dispatcher frame in WaitForCompletion.
        /// </summary>
        private readonly TaskFactory _backgroundTaskFactory;
        /// <summary>
        /// When true, the tab starts hidden and counts as ever visible only after the visibility
        /// part records a change.
        /// </summary>
        private readonly bool _needsExplicitShowRequest;
        private readonly Availability _availability;
        private readonly SuspendingComponentPartAdapter _suspendingPart;
        private readonly ControlledSizeAdapter _controlledSizeController;
        private readonly VisibilityComponentPart _visibilityComponentPart;
        private readonly IActivationComponentPart _activationPart;
        private readonly IContentComponentPart _contentPart;
        private readonly IParentRegionControllerPart _parentRegionControllerPart;
        private readonly CloseComponentPart _closeComponentPart;
        private readonly ForceTitleComponentPart _titleComponentPart = new ForceTitleComponentPart();
        /// <summary>
        /// Holds a buffer of one, so a late subscriber to the IObservable&lt;IWindow&gt; controller
        /// at once receives the most recently attached window component.
        /// </summary>
        private readonly ReplaySubject<IMagnetoWindowComponent> _owningWindowComponentObservable = new ReplaySubject<IMagnetoWindowComponent>(1);
        private readonly IWindowNavigationStatusService _windowNavigationStatusService;

        /// <summary>
        /// Width and height, minimum sizes and maximum sizes each have their own lock. The before
        /// and after snapshot of a pair stays consistent within its group, and a write to one group
        /// does not block the others.
        /// </summary>
        private readonly object _sizeSync = new object();
        private readonly object _minSizeSync = new object();
        private readonly object _maxSizeSync = new object();

        /// <summary>
        /// Volatile, so reads from other threads see the latest reference written by the setter
        /// without locking.
        /// </summary>
        private volatile object _faultedContent;
        private volatile ImageSource _icon;
        private volatile IContentSerializer _contentSerializer;
        private volatile StateData _originalContentState;

        private SizingMode _sizingMode;
        private bool _isSizeControlled;
        private double _minHeight;
        private double _minWidth;
        /// <summary>
        /// Defaults follow WPF window conventions: size to content in both directions, NaN for a
        /// width or height that is not set, and no upper bound on the maximum size.
        /// </summary>
        private SizeToContent _sizeToContent = SizeToContent.WidthAndHeight;
        private double _width = Double.NaN;
        private double _height = Double.NaN;
        private double _maxWidth = Double.PositiveInfinity;
        private double _maxHeight = Double.PositiveInfinity;
        private bool _isGroupMovingEnabled;
        private bool _showActivated = true;
        /// <summary>
        /// Null, true and false are three distinct states, and the setter compares them as nullable
        /// values.
        /// </summary>
        private bool? _showMaximized;
        private bool _isModal;
        private IMagnetoTabParentComponent _componentContainer;
        private WindowOwnerOption _owner;
        private WindowPlacement? _placement;
        private ViewButtons _viewButtons = ViewButtons.All;
        private IModifiableContentComponentPart _menuComponentPart;
        private UiKey _correlationId;
        private ViewStyle _viewStyle;

        private bool _showInTaskbar = true;
        /// <summary>
        /// Only one input of IsContentSerializationSupported; the other input is a non-null
        /// serializer.
        /// </summary>
        private bool _isContentSerializationSupported = true;

        private FlashingDescriptor _flashingDescriptor;
        private bool _isSingleComponent;
        private ITabBadge _badge;
        private TabStatusColor _tabStatusColor;
        #endregion Fields

        /// <summary>
        /// Builds every component part up front. The parts hold references back to this instance,
        /// the view or the container, so they are created only after those fields are assigned.
        /// </summary>
        public MagnetoTabComponent(
            UiKey componentKey,
            IUiRepository uiRepository,
            IMagnetoTabParentComponent componentContainer,
            IMagnetoWindowTabComponentView componentView,
            IUiRegionAdapter regionAdapter,
            TaskFactory uiTaskFactory,
            TaskFactory backgroundTaskFactory,
            IWindowNavigationStatusService windowNavigationStatusService,
            Boolean needsExplicitShowRequest)
            : base(componentKey, componentContainer.ComponentKey, null)
        {
            Guard.ArgumentIsNotNull(uiRepository, "uiRepository");
            Guard.ArgumentIsNotNull(componentView, "componentView");
            Guard.ArgumentIsNotNull(uiTaskFactory, "uiTaskFactory");
            Guard.ArgumentIsNotNull(componentContainer, "componentContainer");
            Guard.ArgumentIsNotNull(regionAdapter, "regionAdapter");
            Guard.ArgumentIsNotNull(backgroundTaskFactory, "backgroundTaskFactory");

            _componentContainer = componentContainer;
            _componentView = componentView;
            _regionAdapter = regionAdapter;
            _uiTaskFactory = uiTaskFactory;
            _backgroundTaskFactory = backgroundTaskFactory;

            _needsExplicitShowRequest = needsExplicitShowRequest;
            _windowNavigationStatusService = windowNavigationStatusService;

            _availability = new Availability();
            // Reads the view's current selection and the container's window component immediately,
            // so the view must already report its selection state.
            _suspendingPart = new SuspendingComponentPartAdapter(componentView, componentContainer);
            _controlledSizeController = new ControlledSizeAdapter(componentView);
            _activationPart = new TabActivationPart(uiRepository, this, _componentView);
            // Content calls reach the view through a decorator bound to the UI scheduler rather
            // than directly.
            _contentPart = new ContentComponentPartThreadSafeDecorator(_componentView, uiTaskFactory.Scheduler);
            _parentRegionControllerPart = new MagnetoWindowTabComponentParentRegionControllerPart(this, componentContainer.ComponentKey);
            // Visible from the start unless an explicit show request is required.
            _visibilityComponentPart = new VisibilityComponentPart(!needsExplicitShowRequest);
            _closeComponentPart = new CloseComponentPart(this);
            // Removed again in Destroy; while it is attached, the service keeps a reference to
            // this tab and keeps calling it.
            _windowNavigationStatusService.StatusChanged += OnWindowNavigationStatusChanged;
        }

        /// <summary>
        /// Forwards the service's current enabled state. The event field starts with a no-op
        /// handler, so this call does not throw when nothing has subscribed.
        /// </summary>
        private void OnWindowNavigationStatusChanged()
        {
            IsWindowNavigationStatusChanged(_windowNavigationStatusService.IsEnabled);
        }

        #region Properties and Events

        #region IconChanged

        /// <summary>
        /// Keyed events keep their handlers in the base class's handler store instead of a delegate
        /// field, and they are raised by key.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<ImageSource>> IconChanged
        {
            add { AddHandler(IconChangedEventKey, value); }
            remove { RemoveHandler(IconChangedEventKey, value); }
        }
        #endregion IconChanged

        #region ViewButtonsChanged

        public event EventHandler ViewButtonsChanged
        {
            add { AddHandler(ViewButtonsChangedEventKey, value); }
            remove { RemoveHandler(ViewButtonsChangedEventKey, value); }
        }
        #endregion ViewButtonsChanged

        #region ShowMaximizedChanged

        public event EventHandler ShowMaximizedChanged
        {
            add { AddHandler(ShowMaximizedChangedEventKey, value); }
            remove { RemoveHandler(ShowMaximizedChangedEventKey, value); }
        }
        #endregion

        #region SizeChanged

        public event EventHandler<PropertyChangedEventArgs<Size>> SizeChanged
        {
            add { AddHandler(SizeChangedEventKey, value); }
            remove { RemoveHandler(SizeChangedEventKey, value); }
        }
        #endregion SizeChanged

        #region MinSizeChanged

        public event EventHandler<PropertyChangedEventArgs<Size>> MinSizeChanged
        {
            add { AddHandler(MinSizeChangedEventKey, value); }
            remove { RemoveHandler(MinSizeChangedEventKey, value); }
        }
        #endregion MinSizeChanged

        #region MaxSizeChanged

        public event EventHandler<PropertyChangedEventArgs<Size>> MaxSizeChanged
        {
            add { AddHandler(MaxSizeChangedEventKey, value); }
            remove { RemoveHandler(MaxSizeChangedEventKey, value); }
        }
        #endregion MaxSizeChanged

        #region CanBeClosedChanged

        public event EventHandler CanBeClosedChanged
        {
            add { AddHandler(CanBeClosedChangedEventKey, value); }
            remove { RemoveHandler(CanBeClosedChangedEventKey, value); }
        }
        #endregion CanBeClosedChanged

        #region MenuChanged

        /// <summary>
        /// Raised when the menu part is replaced, and also when its content changes; in the second
        /// case old and new values are the same part.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<IModifiableContentComponentPart>> MenuChanged;
        #endregion MenuChanged

        #region SizingModeChanged

        /// <summary>
        /// These three events belong to this component's own sizing properties.
        /// ControlledSizeAdapter raises its own same-named events for its separate copies of these
        /// values.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<SizingMode>> SizingModeChanged;
        #endregion SizingModeChanged

        #region IsSizeControlledChanged

        public event EventHandler<PropertyChangedEventArgs<Boolean>> IsSizeControlledChanged;
        #endregion IsSizeControlledChanged

        #region SizeToContentChanged

        public event EventHandler<PropertyChangedEventArgs<SizeToContent>> SizeToContentChanged;
        #endregion SizeToContentChanged

        /// <summary>
        /// The setter replaces the container used for forwarded controller lookups, EnablePart,
        /// FlashingDescriptor and removal in Destroy. The parts created in the constructor keep the
        /// container or key they were given.
        /// </summary>
        public IMagnetoTabParentComponent Container
        {
            get { return _componentContainer; }
            set { _componentContainer = value; }
        }

        public IMagnetoWindowTabComponentView ComponentView { get { return _componentView; } }

        public override ITitleComponentPart TitlePart => _titleComponentPart;

        /// <summary>
        /// True while a title forced through SetTitleOverride is in effect, as reported by the
        /// title part.
        /// </summary>
        public bool IsTitleOverriden => _titleComponentPart.IsTitleForced;

        public bool IsSingleComponent
        {
            get { return _isSingleComponent; }
            // Assigning the current value again raises nothing.
            set
            {
                if (_isSingleComponent != value)
                {
                    _isSingleComponent = value;
                    RaiseEvent(IsSingleComponentChanged, EventArgs.Empty);
                }
            }
        }

        #region HeaderSpcTitleManipulations

        public void SetTitleOverride(String title)
        {
            _titleComponentPart.ForceTitle(title);
        }

        public void ClearTitleOverrideFlag()
        {
            _titleComponentPart.ClearForceFlag();
        }

        #endregion

        /// <summary>
        /// Subscriptions are stored on the title part itself; this component keeps no handler list
        /// for this event.
        /// </summary>
        public event EventHandler IsTitleOverridenChanged
        {
            add => _titleComponentPart.IsTitleForcedChanged += value;
            remove => _titleComponentPart.IsTitleForcedChanged -= value;
        }

        public event EventHandler IsSingleComponentChanged;

        #endregion Properties
        #region Component part overrides

        public override IParentRegionControllerPart ParentRegionControllerPart => _parentRegionControllerPart;

        public override IActivationComponentPart ActivationPart => _activationPart;

        public override IVisibilityComponentPart VisibilityPart => _visibilityComponentPart;

        public override IControlledSizeComponentController ControlledSizeController => _controlledSizeController;

        public override ICloseComponentPart ClosePart => _closeComponentPart;

        /// <summary>
        /// The view itself serves as the selection part. It is the same object whose
        /// IsSelectedChanged the suspending adapter listens to.
        /// </summary>
        public override ISelectionComponentPart SelectionPart => _componentView;

        public override ISuspendingComponentPart SuspendingPart => _suspendingPart;

        public override IContentComponentPart ContentPart => _contentPart;

        #endregion Component part overrides

        public override IInputComponentPart InputPart => _componentView;

        public override IAvailability Availability => _availability;

        /// <summary>
        /// Resolved from the container on every read, so it follows a container change without
        /// caching.
        /// </summary>
        public override IEnableComponentPart EnablePart
        {
            get { return _componentContainer.GetController<IEnableComponentPart>(); }
        }

        public override TaskFactory TaskFactory
        {
            get { return _uiTaskFactory; }
        }

        /// <summary>
        /// Explicit implementation that exposes the base class's metadata through the interface.
        /// </summary>
        ComponentMetadata IMagnetoTabComponent.Metadata => base.Metadata;

        public Object FaultedContent
        {
            get { return _faultedContent; }
            set
            {
                // Each setter that calls ValidateIsFrozen lets the base class decide whether the
                // write is still allowed before the field is touched.
                ValidateIsFrozen();
                _faultedContent = value;
            }
        }

        public IModifiableContentComponentPart MenuComponentPart
        {
            get { return _menuComponentPart; }
            set
            {
                // The subscription moves from the old part to the new one before the event is
                // raised, so MenuChanged handlers see the new part already wired. Assigning the
                // same part again removes and re-adds the handler, which leaves a single
                // subscription, and still raises MenuChanged.
                var oldValue = _menuComponentPart;
                _menuComponentPart = value;
                if (oldValue != null)
                {
                    oldValue.ContentChanged -= HandleMenuContentChanged;
                }
                if (value != null)
                {
                    value.ContentChanged += HandleMenuContentChanged;
                }
                RaiseEvent(MenuChanged, new PropertyChangedEventArgs<IModifiableContentComponentPart>(oldValue, _menuComponentPart));
            }
        }

        public bool IsGroupMovingEnabled
        {
            get { return _isGroupMovingEnabled; }
            set
            {
                ValidateIsFrozen();
                _isGroupMovingEnabled = value;
            }
        }

        public ViewStyle ViewStyle
        {
            get { return _viewStyle; }
            set
            {
                ValidateIsFrozen();
                _viewStyle = value;
            }
        }

        public bool ShowActivated
        {
            get { return _showActivated; }
            set
            {
                ValidateIsFrozen();
                _showActivated = value;
            }
        }

        public bool CanBeClosed
        {
            // Read from the close part, which also raises CanBeClosedChanged when the value
            // changes.
            get { return _closeComponentPart.CanBeClosed; }
        }

        public bool IsModal
        {
            get { return _isModal; }
            set
            {
                ValidateIsFrozen();
                _isModal = value;
            }
        }

        public Boolean WasEverVisible
        {
            // Without an explicit show request the tab counts as visible from creation; otherwise
            // it depends on whether the visibility part ever saw a change.
            get { return !_needsExplicitShowRequest || _visibilityComponentPart.WasVisibilityChanged; }
        }

        public WindowOwnerOption Owner
        {
            get { return _owner; }
            set
            {
                ValidateIsFrozen();
                _owner = value;
            }
        }

        public WindowPlacement? Placement
        {
            get { return _placement; }
            set
            {
                ValidateIsFrozen();
                _placement = value;
            }
        }

        public Boolean ShowInTaskbar
        {
            get { return _showInTaskbar; }
            set { _showInTaskbar = value; }
        }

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
            // Example: if IsContentSerializationSupported is set to true but no ContentSerializer
            // is assigned, the getter still returns false. Assigning a serializer later makes it
            // return true without touching the flag.
            get { return _contentSerializer != null && _isContentSerializationSupported; }
            set { _isContentSerializationSupported = value; }
        }

        public StateData OriginalContentState
        {
            get { return _originalContentState; }
            set
            {
                ValidateIsFrozen();
                _originalContentState = value;
            }
        }

        public SizingMode SizingMode
        {
            get { return _sizingMode; }
            set
            {
                // Only a real change raises SizingModeChanged, and it carries the previous and the
                // new mode.
                if (_sizingMode != value)
                {
                    var oldValue = _sizingMode;
                    _sizingMode = value;
                    RaiseEvent(SizingModeChanged, new PropertyChangedEventArgs<SizingMode>(oldValue, _sizingMode));
                }
            }
        }

        public Boolean IsSizeControlled
        {
            get { return _isSizeControlled; }
            set
            {
                if (_isSizeControlled != value)
                {
                    var oldValue = _isSizeControlled;
                    _isSizeControlled = value;
                    RaiseEvent(IsSizeControlledChanged, new PropertyChangedEventArgs<Boolean>(oldValue, _isSizeControlled));
                }
            }
        }

        public SizeToContent SizeToContent
        {
            get { return _sizeToContent; }
            set
            {
                if (_sizeToContent != value)
                {
                    var oldValue = _sizeToContent;
                    _sizeToContent = value;
                    RaiseEvent(SizeToContentChanged, new PropertyChangedEventArgs<SizeToContent>(oldValue, _sizeToContent));
                }
            }
        }

        public Double Width
        {
            get { return _width; }
            set
            {
                // Width and Height share one lock and one SizeChanged event that carries both
                // dimensions. Example: starting from NaN by NaN, setting Width to 800 raises
                // SizeChanged with old (NaN, NaN) and new (800, NaN).
                HandleSizePropertyChanged(v => _width = v, value);
            }
        }

        public Double Height
        {
            get { return _height; }
            set
            {
                HandleSizePropertyChanged(v => _height = v, value);
            }
        }

        public Double MaxWidth
        {
            get { return _maxWidth; }
            set
            {
                // Maximum sizes use their own lock and MaxSizeChanged, with both maximum
                // dimensions in the args.
                HandleMaxSizePropertyChanged(v => _maxWidth = v, value);
            }
        }

        public Double MaxHeight
        {
            get { return _maxHeight; }
            set
            {
                HandleMaxSizePropertyChanged(v => _maxHeight = v, value);
            }
        }

        public Double MinWidth
        {
            get { return _minWidth; }
            set
            {
                // This lower bound applies to the minimum width only. Example: setting 200 stores
                // 275 and the event reports 275, while setting 300 stores 300. MinHeight has no
                // such bound.
                if (value < 275d)
                {
                    value = 275d;
                }
                HandleMinSizePropertyChanged(v => _minWidth = v, value);
            }
        }

        public Double MinHeight
        {
            get { return _minHeight; }
            set
            {
                HandleMinSizePropertyChanged(v => _minHeight = v, value);
            }
        }

        public FlashingDescriptor FlashingDescriptor
        {
            get { return _flashingDescriptor; }
            set
            {
                // The descriptor is stored and FlashingChanged is raised only for a non-null value
                // whose options include FlashAll or FlashCaption. Any other value leaves the
                // stored descriptor, and so the getter, unchanged.
                if (value != null)
                {
                    if (value.Options.HasFlag(FlashWindowOptions.FlashAll) ||
                        value.Options.HasFlag(FlashWindowOptions.FlashCaption))
                    {
                        var oldValue = _flashingDescriptor;
                        _flashingDescriptor = value;
                        RaiseEvent(FlashingChanged, new PropertyChangedEventArgs<FlashingDescriptor>(oldValue, _flashingDescriptor));
                    }
                }
                // Runs for every assignment, including null and options without FlashAll or
                // FlashCaption, so the window's descriptor can differ from the one this getter
                // returns. The window is resolved from the current container each time.
                var magnetoWindow = _componentContainer.GetController<IMagnetoWindowComponent>().Window;
                magnetoWindow.FlashingDescriptor = value;
            }
        }

        public event EventHandler<PropertyChangedEventArgs<FlashingDescriptor>> FlashingChanged;

        public ViewButtons ViewButtons
        {
            get { return _viewButtons; }
            set
            {
                if (_viewButtons != value)
                {
                    _viewButtons = value;
                    // Raised through the keyed store with empty args, not with old and new values.
                    RaiseEvent(ViewButtonsChangedEventKey, EventArgs.Empty);
                }
            }
        }

        public bool? ShowMaximized
        {
            get { return _showMaximized; }
            set
            {
                // bit of odd-ness here, but this is to avoid styling issues brought by the auto switching to nullable type
                if (_showMaximized != value)
                {
                    _showMaximized = value;
                    RaiseEvent(ShowMaximizedChangedEventKey, EventArgs.Empty);
                }
            }
        }

        public ImageSource Icon
        {
            get { return _icon; }
            set
            {
                var oldValue = _icon;
                // Compared by reference, so assigning a different ImageSource object with the same
                // content still raises IconChanged.
                if (!ReferenceEquals(oldValue, value))
                {
                    _icon = value;
                    RaiseEvent(IconChangedEventKey, new PropertyChangedEventArgs<ImageSource>(oldValue, value));
                }
            }
        }

        public UiKey CorrelationId
        {
            get { return _correlationId; }
            set
            {
                ValidateIsFrozen();
                _correlationId = value;
            }
        }

        #region Controllers

        /// <summary>
        /// Lookup order matters. The forwarded types, the window observable and
        /// IContentComponentPart are settled before the base class is asked. The base class answers
        /// before the menu and serializer checks, so a type it supplies never reaches those later
        /// branches. Anything left over falls back to casting the view.
        /// </summary>
        public override Boolean TryGetController<TController>(out TController controller)
        {
            var tc = typeof(TController);

            //All this controllers requests backward to shell, as the Magnento tab does not implement them
            if (tc == typeof(IWindow) ||
                tc == typeof(IWindowStrategyControllerPart) ||
                tc == typeof(ILoadComponentPart) ||
                tc == typeof(ILocationComponentPart) ||
                tc == typeof(IMagnetoWindow) ||
                tc == typeof(IClientStatePart) ||
                tc == typeof(IHostSizePart) ||
                tc == typeof(IHostDescriptionPart) ||
                tc == typeof(IClientSelectionPart) ||
                tc == typeof(Xceed.Wpf.AvalonDock.Docking.Contracts.IDockingAreaControllerProvider) ||
                tc == typeof(IMagnetoWindowComponentController) ||
                tc == typeof(IClosingProtocolController) ||
                tc == typeof(ISafeWindowController))
            {
                // These types are resolved from the current Container at call time, and both the
                // result and the success flag come from the container.
                return Container.TryGetController(out controller);
            }

            if (tc == typeof(IObservable<IWindow>))
            {
                // Each request builds a new observable over the replay subject. Repeated
                // attachment of the same window component is filtered out, and each component is
                // mapped to its IWindow controller, or to null when the component is null.
                var observable = _owningWindowComponentObservable.DistinctUntilChanged().Select(c => ((IControllerProvider)c)?.GetController<IWindow>());
                controller = (TController) (object) observable;
                return controller != null;
            }
            else if (typeof(IContentComponentPart) == tc)
            {
                // Answers with the view directly, not with the thread-safe decorator exposed
                // through ContentPart.
                controller = (TController) (object) _componentView;
                return true;
            }
            else if (base.TryGetController(out controller))
            {
                return true;
            }
            else if (tc == typeof(IMenuController))
            {
                // Yields null, and reports false, when no menu part is set or when the part set
                // does not implement the requested controller type.
                controller = MenuComponentPart as TController;
                return controller != null;
            }
            else if (tc == typeof(IContentSerializer))
            {
                controller = (TController) (object) _contentSerializer;
                return controller != null;
            }
            // Last resort: succeeds only if the view itself implements the requested type.
            controller = _componentView as TController;
            return controller != null;
        }

        #endregion Controllers

        #region Content state

        public Task<MagnetoWindowTabState> GetStateAsync()
        {
            // Only the active flag is captured; size, title and other settings are not part of
            // this state.
            return new MagnetoWindowTabState(IsActive).FromValue();
        }

        public Task SetStateAsync(MagnetoWindowTabState tabContainerState)
        {
            Guard.ArgumentIsNotNull(tabContainerState, "tabContainerState");
            // Only an active state has an effect. An inactive state neither deactivates the tab
            // nor causes a failure.
            if (tabContainerState.IsActive)
            {
                _activationPart.Activate();
            }
            return ThreadingExtensions.TrueTask;
        }

        #endregion Content state

        #region Lifetime management

        /// <summary>
        /// Order matters. The tab is first removed from its container, blocking in a nested
        /// dispatcher loop until removal completes. Then Closed is raised, the suspending part
        /// drops its window subscription, the badge is cleared and the navigation subscription is
        /// removed, and only then does the base class tear down.
        /// </summary>
        void IDestroyComponentPart.Destroy()
        {
            WaitForCompletion(_componentContainer.Remove(this));
            OnClosed(EventArgs.Empty);

            _suspendingPart.MagnetoWindowComponent = null;
            // Clears the badge atomically without going through the Badge setter, so BadgeChanged
            // is not raised here.
            Interlocked.Exchange(ref _badge, null);
            _windowNavigationStatusService.StatusChanged -= OnWindowNavigationStatusChanged;
            base.Destroy();
        }

        public Boolean OnClosing()
        {
            Logger.DebugFormat("MagnetoWindowTabComponent.OnClosing started {0}-{1}", ComponentKey, Metadata.FactoryKey);
            try
            {
                // The close part returns false when closing is disabled or a Closing handler
                // cancels. Exceptions are logged with the keys and rethrown unchanged.
                var approved = _closeComponentPart.OnClosing();
                Logger.DebugFormat("MagnetoWindowTabComponent.OnClosing approved {2} {0}-{1}", ComponentKey, Metadata.FactoryKey, approved);
                return approved;
            }
            catch (Exception e)
            {
                Logger.ErrorFormat("MagnetoWindowTabComponent.OnClosing failed {0}-{1}", e, ComponentKey, Metadata.FactoryKey);
                throw;
            }
        }

        private void WaitForCompletion(Task task)
        {
            // An already completed task returns at once without entering a nested loop.
            if (task.IsCompleted)
            {
                return;
            }
            // A nested dispatcher frame keeps UI messages being processed while waiting, instead
            // of blocking the thread. The continuation on the background scheduler clears
            // Continue, and that makes PushFrame return.
            var frame = new DispatcherFrame {Continue = true};
            task.ContinueSynchronouslyWith(_ => frame.Continue = false, _backgroundTaskFactory.Scheduler);
            Dispatcher.PushFrame(frame);
        }
        #endregion Lifetime management
        #region Sizing

        private void HandleMenuContentChanged(object sender, PropertyChangedEventArgs<object> e)
        {
            // Re-raises MenuChanged with the current part as both the old and the new value,
            // telling listeners that the menu content changed while the part stayed the same.
            RaiseEvent(MenuChanged, new PropertyChangedEventArgs<IModifiableContentComponentPart>(_menuComponentPart, _menuComponentPart));
        }

        private void HandleMinSizePropertyChanged(Action<Double> setter, Double value)
        {
            HandleSizeRelatedPropertyChanged(_minSizeSync, setter, () => _minWidth, () => _minHeight, MinSizeChangedEventKey, value);
        }

        private void HandleMaxSizePropertyChanged(Action<Double> setter, Double value)
        {
            HandleSizeRelatedPropertyChanged(_maxSizeSync, setter, () => _maxWidth, () => _maxHeight, MaxSizeChangedEventKey, value);
        }

        private void HandleSizePropertyChanged(Action<Double> setter, Double value)
        {
            HandleSizeRelatedPropertyChanged(_sizeSync, setter, () => _width, () => _height, SizeChangedEventKey, value);
        }

        /// <summary>
        /// Shared path for the three size pairs. Under the group's lock it snapshots width and
        /// height, applies the setter and snapshots again. The event is raised only after the lock
        /// is released, so handlers never run while holding it, and only when the pair actually
        /// differs.
        /// </summary>
        private void HandleSizeRelatedPropertyChanged(Object sync, Action<Double> setter, Func<Double> widthGetter,
            Func<Double> heightGetter, Object sizeEventKey, Double value)
        {
            Size oldSize, newSize;
            lock (sync)
            {
                oldSize = new Size(widthGetter(), heightGetter());
                setter(value);
                newSize = new Size(widthGetter(), heightGetter());
            }
            if (oldSize != newSize)
            {
                RaiseEvent(sizeEventKey, new PropertyChangedEventArgs<Size>(oldSize, newSize));
            }
        }
        #endregion
        #region IMagnetoWindowTabComponentController

        public void OnAttachToWindowComponent(IMagnetoWindowComponent magnetoWindowComponent)
        {
            // Rewires suspension to the new window component first, then publishes it so
            // IObservable<IWindow> subscribers see the new window.
            _suspendingPart.MagnetoWindowComponent = magnetoWindowComponent;
            _owningWindowComponentObservable.OnNext(magnetoWindowComponent);
        }

        public event Action CloseByUserRequested;

        public event Action CloseAllOtherTabsByUserRequested;

        public void RequestCloseByUser()
        {
            // Copying the delegate first means an unsubscription between the null check and the
            // call cannot leave a null to invoke.
            var handler = CloseByUserRequested;
            if (handler != null)
            {
                // When handlers are attached, they alone decide what closing means; the close part
                // is not called here.
                handler();
            }
            else
            {
                // With no handler, the tab closes itself: the close part checks CanBeClosed and
                // the Closing handlers, then destroys this component.
                _closeComponentPart.Close();
            }
        }

        /// <summary>
        /// Closing the other tabs is left to the handlers; with no handler, no tab is closed.
        /// </summary>
        public void RequestCloseAllOtherTabsByUser()
        {
            var handler = CloseAllOtherTabsByUserRequested;
            if (handler != null)
            {
                handler();
            }
        }

        #endregion IMagnetoWindowTabComponentController
        #region IContentSizeControlledComponentController

        public event EventHandler<PropertyChangedEventArgs<Size>> ContentSizeChanged
        {
            add { AddHandler(ContentSizeChangedEventKey, value); }
            remove { RemoveHandler(ContentSizeChangedEventKey, value); }
        }

        public void SetContentSize(Size size)
        {
            // The window is resolved lazily through TryGetController, which forwards
            // IMagnetoWindow to the container; if none is found when the resize runs, an
            // InvalidOperationException is thrown. The resulting event reports Size.Empty as the
            // old size and the requested size as the new one.
            var change = new ContentSizeChangeClosure(_componentView, size, () =>
            {
                IMagnetoWindow window;
                if (!TryGetController(out window))
                {
                    throw new InvalidOperationException("Cannot get Window from tab");
                }
                return window;
            }, s => RaiseEvent(ContentSizeChangedEventKey, new PropertyChangedEventArgs<Size>(Size.Empty, s)));
            // May return before the size is applied, because the closure continues on the UI
            // thread once the view is loaded and the window is attached.
            change.Change();
        }

        #endregion IContentSizeControlledComponentController
        #region ITabBadgeController

        public ITabBadge Badge
        {
            get { return _badge; }
            set
            {
                // Args are built from the value before assignment, and every assignment raises
                // BadgeChanged, even when the same badge is set again.
                var args = new PropertyChangedEventArgs<ITabBadge>(_badge, value);
                _badge = value;
                RaiseEvent(BadgeChanged, args);
            }
        }

        public event EventHandler<PropertyChangedEventArgs<ITabBadge>> BadgeChanged;

        #endregion ITabBadgeController
        #region ITabStatusColorController
        public TabStatusColor TabStatusColor
        {
            get { return _tabStatusColor; }
            set
            {
                // Same pattern as Badge: every assignment raises TabStatusColorChanged with the
                // previous and the new color.
                var args = new PropertyChangedEventArgs<TabStatusColor>(_tabStatusColor, value);
                _tabStatusColor = value;
                RaiseEvent(TabStatusColorChanged, args);
            }
        }

        public event EventHandler<PropertyChangedEventArgs<TabStatusColor>> TabStatusColorChanged;
        #endregion ITabStatusColorController

        #region ITabNavigationStatusController

        /// <summary>
        /// Initialized with an empty handler so the event can be invoked without a null check.
        /// </summary>
        public event Action<bool> IsWindowNavigationStatusChanged = a => { };

        public bool IsWindowNavigationEnabled => _windowNavigationStatusService.IsEnabled;

        #endregion ITabNavigationStatusController

        #region Sub-classes

        /// <summary>
        /// Owns the tab's closability flag and the Closing veto; Close destroys the owner only when
        /// the veto check passes.
        /// </summary>
        private sealed class CloseComponentPart : ICloseComponentPart
        {
            private readonly MagnetoTabComponent _owner;
            /// <summary>
            /// Volatile, so reads from any thread see the latest flag without locking.
            /// </summary>
            private volatile Boolean _canBeClosed = true;

            public CloseComponentPart(MagnetoTabComponent owner)
            {
                _owner = owner;
            }

            public event CancelEventHandler Closing;

            /// <summary>
            /// Handlers added to Closed are discarded, so this event never calls them; the owner
            /// raises its own closed notification in Destroy.
            /// </summary>
            public event EventHandler Closed
            {
                add { }
                remove { }
            }

            public event EventHandler CanBeClosedChanged;

            public Boolean CanBeClosed
            {
                get { return _canBeClosed; }
                set
                {
                    if (_canBeClosed != value)
                    {
                        _canBeClosed = value;
                        // Notifies both listeners on this part and listeners of the owner's
                        // CanBeClosedChanged.
                        this.RaiseEvent(CanBeClosedChanged, EventArgs.Empty);
                        _owner.RaiseEvent(CanBeClosedChangedEventKey, EventArgs.Empty);
                    }
                }
            }

            public Boolean Close()
            {
                // Destroy runs synchronously on approval; see Destroy for the order of its steps.
                if (OnClosing())
                {
                    ((IDestroyComponentPart) _owner).Destroy();
                    return true;
                }
                return false;
            }

            public Boolean OnClosing()
            {
                // When closing is disabled, the Closing handlers are not invoked at all.
                if (!CanBeClosed)
                {
                    return false;
                }
                // All Closing handlers share one args object, so a later handler sees, and may
                // overwrite, an earlier handler's Cancel. Example: if the last handler to touch
                // Cancel sets it to true, OnClosing returns false and the close is vetoed.
                var e = new CancelEventArgs();
                Closing?.Invoke(this, e);
                return !e.Cancel;
            }
        }

        /// <summary>
        /// Moves the tab to another region by asking the region adapter for the target container
        /// and then initializing that container with this tab. The base class receives the current
        /// container key as the starting region, along with the background scheduler.
        /// </summary>
        private sealed class MagnetoWindowTabComponentParentRegionControllerPart : BaseMovableParentRegionControllerPart
        {
            private readonly MagnetoTabComponent _owner;

            public MagnetoWindowTabComponentParentRegionControllerPart(MagnetoTabComponent owner, UiKey regionKey)
                : base(regionKey, owner._backgroundTaskFactory.Scheduler)
            {
                _owner = owner;
            }

            protected override Task<UiKey> MoveToRegionCore(UiKey oldRegionKey, UiKey newRegionKey)
            {
                // Steps run in this order: move through the adapter, record the new region key
                // with AssignRegion, initialize the returned container with the tab, and wait for
                // that initialization before yielding the key. Reading Result on a faulted move,
                // or calling Wait on a faulted initialization, throws an AggregateException inside
                // the continuation. Unwrap turns the nested task into one that completes with the
                // new container's key.
                return _owner._regionAdapter
                    .MoveComponentToContainer<IMagnetoTabComponent>(newRegionKey, _owner, _owner.Metadata).ContinueSynchronouslyWith(moveTask =>
                    {
                        AssignRegion(moveTask.Result.ComponentKey);
                        return moveTask.Result.Initialize(_owner).ContinueSynchronouslyWith(initTask =>
                        {
                            initTask.Wait();
                            return moveTask.Result.ComponentKey;
                        }, _owner._backgroundTaskFactory.Scheduler);
                    }, _owner._backgroundTaskFactory.Scheduler).Unwrap(_owner._backgroundTaskFactory.Scheduler);
    }
        }

        /// <summary>
        /// Keeps its own sizing mode, size-controlled flag and size-to-content values, independent
        /// of the same-named properties on the owning component. It forwards the view's Resized
        /// event with the same args.
        /// </summary>
        private class ControlledSizeAdapter : IControlledSizeComponentController
        {
            private SizingMode _sizingMode;
            private Boolean _isSizeControlled;
            private SizeToContent _sizeToContent;

            public ControlledSizeAdapter(IMagnetoWindowTabComponentView componentView)
            {
                componentView.Resized += OnResized;
            }

            public event EventHandler<ResizedEventArgs> Resized;

            public event EventHandler<PropertyChangedEventArgs<SizingMode>> SizingModeChanged;

            public event EventHandler<PropertyChangedEventArgs<Boolean>> IsSizeControlledChanged;

            public event EventHandler<PropertyChangedEventArgs<SizeToContent>> SizeToContentChanged;

            public SizingMode SizingMode
            {
                get { return _sizingMode; }
                set
                {
                    if (_sizingMode != value)
                    {
                        var oldValue = _sizingMode;
                        _sizingMode = value;
                        this.RaiseEvent(SizingModeChanged, new PropertyChangedEventArgs<SizingMode>(oldValue, _sizingMode));
                    }
                }
            }

            public Boolean IsSizeControlled
            {
                get { return _isSizeControlled; }
                set
                {
                    if (_isSizeControlled != value)
                    {
                        var oldValue = _isSizeControlled;
                        _isSizeControlled = value;
                        this.RaiseEvent(IsSizeControlledChanged, new PropertyChangedEventArgs<Boolean>(oldValue, _isSizeControlled));
                    }
                }
            }

            public SizeToContent SizeToContent
            {
                get { return _sizeToContent; }
                set
                {
                    if (_sizeToContent != value)
                    {
                        var oldValue = _sizeToContent;
                        _sizeToContent = value;
                        this.RaiseEvent(SizeToContentChanged, new PropertyChangedEventArgs<SizeToContent>(oldValue, _sizeToContent));
                    }
                }
            }

            private void OnResized(Object sender, ResizedEventArgs e)
            {
                this.RaiseEvent(Resized, e);
            }
        }

        /// <summary>
        /// Activation works through the view for selection and active state, and through the
        /// IWindow controller found in the repository tree from the owner's key for window-level
        /// activation. Each action runs through the owner's SafeExecute with the UI task factory.
        /// </summary>
        private sealed class TabActivationPart : IActivationComponentPart
        {
            private readonly IUiRepository _uiRepository;
            private readonly MagnetoTabComponent _owner;
            private readonly IMagnetoWindowTabComponentView _componentView;

            public TabActivationPart(IUiRepository uiRepository, MagnetoTabComponent owner, IMagnetoWindowTabComponentView componentView)
            {
                _uiRepository = uiRepository;
                _owner = owner;
                _componentView = componentView;
            }

            /// <summary>
            /// Handlers are stored on the view, so activity changes are reported by the view
            /// itself.
            /// </summary>
            public event EventHandler<PropertyChangedEventArgs<Boolean>> IsActiveChanged
            {
                add { _componentView.IsActiveChanged += value; }
                remove { _componentView.IsActiveChanged -= value; }
            }

            public Boolean IsActive
            {
                get { return _componentView.IsActive; }
            }

            public Boolean Activate()
            {
                return _owner.SafeExecute(() =>
                {
                    _componentView.Select();
                    // The view is selected and marked active even when no window is found; the
                    // result is the view's active state afterwards.
                    _componentView.IsActive = true;

                    IWindow window;
                    if (_uiRepository.TryResolveControllerInTree(_owner.ComponentKey, out window))
                    {
                        try
                        {
                            window.Activate();
                        }
                        catch (Exception ex)
                        {
                            // Window activation failures are logged with the window handle and
                            // rethrown.
                            Logger.ErrorFormat("Error activating window {0}", ex, window.Handle);
                            throw;
                        }
                    }
                    return _componentView.IsActive;
                }, _owner._uiTaskFactory);
            }

            public Boolean BringToFront()
            {
                return _owner.SafeExecute(() =>
                {
                    _componentView.Select();

                    IWindow window;
                    // Returns false when no window controller is found for the owner, after the
                    // view has already been selected.
                    return _uiRepository.TryResolveControllerInTree(_owner.ComponentKey, out window) && window.BringToFront();
                }, _owner._uiTaskFactory);
            }

            public Boolean ShowInactive()
            {
                return _owner.SafeExecute(() =>
                {
                    _componentView.Select();

                    IWindow window;
                    return _uiRepository.TryResolveControllerInTree(_owner.ComponentKey, out window) && window.ShowInactive();
                }, _owner._uiTaskFactory);
            }
        }

        /// <summary>
        /// Combines two inputs into IsSuspended: the tab is suspended when it is not selected or
        /// when its window component is suspended, and IsSuspendedChanged is raised only when that
        /// combined value flips. Example: a selected tab in a running window gives false;
        /// deselecting it flips the value to true and raises (false, true). If the window is then
        /// suspended too, the value stays true and nothing is raised.
        /// </summary>
        private sealed class SuspendingComponentPartAdapter : ISuspendingComponentPart
        {
            /// <summary>
            /// The window component currently listened to; events from any other sender are
            /// ignored.
            /// </summary>
            private ISuspendingComponentPart _suspendingComponentPart;
            private Boolean _containerIsSuspended;
            private Boolean _currentTabIsSelected;
            private volatile bool _aggregatedSuspended;
            private IMagnetoWindowComponent _magnetoWindowComponent;
            /// <summary>
            /// Guards the selection flag, the window's suspended flag and the current source
            /// together with the combined value.
            /// </summary>
            private readonly object _sync = new object();

            public SuspendingComponentPartAdapter(ISelectionComponentPart tabComponentSelectionPart, IMagnetoTabParentComponent componentContainerComponent)
            {
                tabComponentSelectionPart.IsSelectedChanged += OwnerIsSelectedChanged;
                _currentTabIsSelected = tabComponentSelectionPart.IsSelected;

                // Runs the setter during construction. That subscribes to the window component and
                // may already adjust the container flag, while nothing has subscribed to this part
                // yet.
                MagnetoWindowComponent = componentContainerComponent.GetController<IMagnetoWindowComponent>();

                // Recomputed from the two inputs after the setter, so the combined value starts
                // out consistent with them.
                _aggregatedSuspended = !_currentTabIsSelected || _containerIsSuspended;
            }

            public event EventHandler<PropertyChangedEventArgs<Boolean>> IsSuspendedChanged;

            public Boolean IsSuspended
            {
                get { return _aggregatedSuspended; }
            }

            public IMagnetoWindowComponent MagnetoWindowComponent
            {
                get { return _magnetoWindowComponent; }
                set
                {
                    // The lock covers only the swap of the source and its subscription; the event
                    // is raised after the lock is released.
                    PropertyChangedEventArgs<Boolean> delayedArgs;
                    lock (_sync)
                    {
                        _magnetoWindowComponent = value;
                        UpdateSuspendingComponentPart(out delayedArgs);
                    }
                    if (value != null)
                    {
                        // Treats attachment as a change of the window's suspended state from false
                        // to its current value, which brings the combined value up to date.
                        // Example: attaching a suspended window to a selected tab passes (false,
                        // true), sets the container flag and raises (false, true) for IsSuspended.
                        // For a null window no event is raised and the container flag keeps its
                        // last value.
                        delayedArgs = new PropertyChangedEventArgs<Boolean>(false, value.IsSuspended);
                        UpdateEventArgs(value, ref delayedArgs);
                        if (delayedArgs != null)
                        {
                            this.RaiseEvent(IsSuspendedChanged, delayedArgs);
                        }
                    }
                }
            }

            /// <summary>
            /// Always leaves eventArgs null. Its work is to move the IsSuspendedChanged
            /// subscription from the previous source to the current MagnetoWindowComponent, so at
            /// most one window is listened to.
            /// </summary>
            private void UpdateSuspendingComponentPart(out PropertyChangedEventArgs<Boolean> eventArgs)
            {
                // ReSharper disable NotResolvedInText
                eventArgs = null;
                if (_suspendingComponentPart != null)
                {
                    _suspendingComponentPart.IsSuspendedChanged -= OnIsSuspendedChanged;
                }

                _suspendingComponentPart = MagnetoWindowComponent;
                if (_suspendingComponentPart != null)
                {
                    _suspendingComponentPart.IsSuspendedChanged += OnIsSuspendedChanged;
                }
            }

            /// <summary>
            /// The incoming args are replaced by combined-value args. They become null when the
            /// combined value did not flip or the sender is no longer the current source.
            /// </summary>
            private void OnIsSuspendedChanged(Object sender, PropertyChangedEventArgs<bool> e)
            {
                UpdateEventArgs(sender, ref e);
                if (e != null)
                {
                    this.RaiseEvent(IsSuspendedChanged, e);
                }
            }

            private void UpdateEventArgs(Object sender, ref PropertyChangedEventArgs<bool> e)
            {
                lock (_sync)
                {
                    // A late event from a previously attached window fails the sender check and is
                    // dropped without touching any state.
                    if (sender != _suspendingComponentPart || !UpdateAggregatedValue(_currentTabIsSelected, e.NewValue))
                    {
                        e = null;
                        return;
                    }
                    // The outgoing args carry the combined suspended value before and after the change.
                    e = new PropertyChangedEventArgs<bool>(!_aggregatedSuspended, _aggregatedSuspended);
                }
            }

            private void OwnerIsSelectedChanged(Object sender, PropertyChangedEventArgs<Boolean> e)
            {
                PropertyChangedEventArgs<Boolean> args;
                lock (_sync)
                {
                    // The container flag is passed unchanged, so only the selection input is
                    // updated.
                    if (!UpdateAggregatedValue(e.NewValue, _containerIsSuspended))
                    {
                        return;
                    }
                    args = new PropertyChangedEventArgs<Boolean>(!_aggregatedSuspended, _aggregatedSuspended);
                }
                // The raised args carry the combined suspended values, not the selection values.
                this.RaiseEvent(IsSuspendedChanged, args);
            }

            /// <summary>
            /// Updates at most one input per call. The selection is checked first, and the
            /// suspended input is compared only when the selection is unchanged, so callers pass
            /// the current value for the input they are not changing. Returns true only when the
            /// combined value flips, after toggling it.
            /// </summary>
            private Boolean UpdateAggregatedValue(Boolean selectedNew, Boolean suspendedNew)
            {
                if (selectedNew != _currentTabIsSelected)
                {
                    _currentTabIsSelected = selectedNew;
                }
                else if (suspendedNew != _containerIsSuspended)
                {
                    _containerIsSuspended = suspendedNew;
                }
                else
                {
                    return false;
                }
                // Combined value: suspended when the tab is not selected or its window is
                // suspended.
                if ((!_currentTabIsSelected || _containerIsSuspended) != _aggregatedSuspended)
                {
                    _aggregatedSuspended = !_aggregatedSuspended;
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Performs one deferred content resize. It waits on the UI thread until the view is loaded
        /// and the window is attached, then sets the window's content size and reports it. Each
        /// wait uses a handler that removes itself after firing once.
        /// </summary>
        private class ContentSizeChangeClosure
        {
            private readonly IMagnetoWindowTabComponentView _componentView;
            private readonly Size _desiredSize;
            private readonly Func<IMagnetoWindow> _windowExtractor;
            private readonly Action<Size> _raiseChanged;

            public ContentSizeChangeClosure(IMagnetoWindowTabComponentView componentView, Size desiredSize,
                Func<IMagnetoWindow> windowExtractor, Action<Size> raiseChanged)
            {
                _componentView = componentView;
                _desiredSize = desiredSize;
                _windowExtractor = windowExtractor;
                _raiseChanged = raiseChanged;
            }

            public void Change()
            {
                // Everything from here on runs on the view's UI thread.
                _componentView.InvokeOnUiThread(ChangeContentSizeWhenViewIsLoaded);
            }

            private void ChangeContentSizeWhenViewIsLoaded()
            {
                if (_componentView.IsLoaded)
                {
                    ChangeContentSizeWhenWindowIsLoaded();
                }
                else
                {
                    // The view is not loaded yet, so the resize continues from the Loaded handler.
                    _componentView.Loaded += OnViewLoaded;
                }
            }

            private void OnViewLoaded(Object sender, RoutedEventArgs e)
            {
                _componentView.Loaded -= OnViewLoaded;
                ChangeContentSizeWhenWindowIsLoaded();
            }

            private void ChangeContentSizeWhenWindowIsLoaded()
            {
                // The window is resolved again at each step through the supplied function, which
                // throws if none can be found.
                var window = _windowExtractor();
                if (window.IsAttached)
                {
                    ChangeContentSize();
                }
                else
                {
                    // The window is not attached yet, so the resize continues once Attached fires.
                    window.Attached += OnWindowAttached;
                }
            }

            private void OnWindowAttached(Object sender, EventArgs e)
            {
                _windowExtractor().Attached -= OnWindowAttached;
                ChangeContentSize();
            }

            private void ChangeContentSize()
            {
                var window = _windowExtractor();
                // Passes the desired size together with the view's content and footer sizes, read
                // when the resize runs rather than when it was requested.
                window.SetContentSize(_desiredSize,new Size(_componentView.ContentWidth, _componentView.ContentHeight),new Size(_componentView.FooterWidth, _componentView.FooterHeight));
                // Raised only after the window call returns, and with the requested size rather
                // than a measured one.
                _raiseChanged(_desiredSize);
            }
        }
        #endregion
    }
}
