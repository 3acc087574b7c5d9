/*
 * Gathers, once per remote tab, every controller, part and metadata object its UI component
 * offers, and fails with InvalidOperationException at the first one it cannot find.
 * ExtractControllers creates the set and runs Init, which fills each field before the set is
 * handed out. After that, the property getters only return those cached references. The remote
 * view model is the one piece of state that changes later. It is guarded by a lock and can be
 * released once through UnwrapVm, after which reading it throws. The window and the window
 * strategy part are not cached; they are looked up from the component on each call.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.Magneto.RemoteTabs.Host.ViewModel;
using GarlaTro.UI.Contracts.Modularity;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Contracts.Modularity.Controllers.Badges;
using GarlaTro.UI.Modularity.ComponentParts;
using GarlaTro.UI.Modularity.Controllers;
using GarlaTro.UI.Windows;
using GarlaTro.UI.Contracts.Modularity.Controllers.TabStatusColor;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
    /// <summary>
    /// Bundles every controller and part one remote tab needs, all resolved once from its UI
    /// component so a missing one fails at creation rather than on later use.
    /// </summary>
    internal sealed class RemoteViewControllerSet : IRemoteViewControllerSet
    {
        /// <summary>
        /// The source of every lookup. It is kept after Init because ResolveWindow and
        /// ResolveWindowStrategyControllerPart query it again on each call.
        /// </summary>
        private readonly IUiComponent _uiComponent;
        /// <summary>
        /// Used only to label exception messages, so each failure names the tab it came from.
        /// </summary>
        private readonly UiKey _remoteViewId;
        /// <summary>
        /// These fields are not readonly because Init, not the constructor, fills them through out
        /// arguments. After Init succeeds they are only read, except for _remoteViewVm.
        /// </summary>
        private IVisibilityController _visibilityController;
        private ITitleController _titleController;
        private IMenuComponentController _menuController;
        private IViewButtonsComponentPart _viewButtonsController;
        private IClosingController _closingController;
        private IControlledSizeComponentController _resizeController;
        private ISizeComponentController _sizeController;
        private IActivationController _activationController;
        private ISelectionController _selectionController;
        private IIconComponentPart _iconComponentPart;
        /// <summary>
        /// The only field that changes after Init: UnwrapVm sets it to null. Every access to it
        /// goes through _remoteVmAccess.
        /// </summary>
        private IRemoteViewVm _remoteViewVm;
        /// <summary>
        /// Holds the filtered, replaying wrapper built at the end of Init, not the raw observable
        /// the component returned.
        /// </summary>
        private IConnectableObservable<IWindow> _windowObservable;
        private IOriginalContentStatePart _originalContentStatePart;
        private ComponentMetadata _componentMetadata;
        private IContentSerializerPart _contentSerializerPart;
        private IContentSizeComponentController _contentSizeComponentController;
        private IVisualEffectsComponentController _visualEffectsComponentController;
        private IContainerStateController _containerStateController;
        private ITitleOverrideController _titleOverrideController;
        private IUserAwareCloseRequestController _userAwareCloseRequestController;
        private ITabBadgeController _badgeController;
        private ITabStatusColorController _tabStatusColorController;
        /// <summary>
        /// Moves only from false to true; nothing in this class resets it, so a set cannot be
        /// re-wrapped.
        /// </summary>
        private bool _isVmUnwrapped;
        /// <summary>
        /// A private lock object that guards _remoteViewVm and _isVmUnwrapped. The other fields are
        /// not locked because they do not change once Init has returned.
        /// </summary>
        private readonly object _remoteVmAccess = new object();

        /// <summary>
        /// Private so that instances only come from ExtractControllers, which always runs Init
        /// before handing the set out.
        /// </summary>
        private RemoteViewControllerSet(IUiComponent uiComponent, UiKey remoteViewId)
        {
            _uiComponent = uiComponent;
            _remoteViewId = remoteViewId;
        }

        /// <summary>
        /// Drops the reference to the remote view model exactly once; a second call throws, because
        /// the field is null after the first.
        /// </summary>
        public void UnwrapVm()
        {
            // The same lock guards RemoteViewVm, so a reader never sees a half-completed unwrap.
            lock (_remoteVmAccess)
            {
                // Checks the field rather than the flag. Both change together inside this lock, so
                // either one shows that an earlier unwrap has happened.
                if (_remoteViewVm == null)
                {
                    throw new InvalidOperationException(
                        $"Controller set for remote view {_remoteViewId} is already unwrapped");
                }

                // Clearing the field and setting the flag together is what makes RemoteViewVm
                // throw from now on instead of returning null.
                _remoteViewVm = null;
                _isVmUnwrapped = true;
            }
        }

        /// <summary>
        /// Read under the lock, so a thread sees the flag set by an UnwrapVm that finished on
        /// another thread.
        /// </summary>
        public bool IsVmUnwrapped
        {
            get
            {
                lock (_remoteVmAccess)
                {
                    return _isVmUnwrapped;
                }
            }
        }

        /// <summary>
        /// The same component the controllers were taken from, so callers can look up parts this
        /// set does not carry.
        /// </summary>
        public IUiComponent UiComponent => _uiComponent;

        public IRemoteViewVm RemoteViewVm
        {
            get
            {
                lock (_remoteVmAccess)
                {
                    // IsVmUnwrapped takes the same lock again; this is fine because Monitor locks
                    // are re-entrant on the same thread.
                    if (IsVmUnwrapped)
                    {
                        // Throwing inside the lock is fine, because the lock statement releases
                        // the monitor as the exception leaves the block.
                        throw new InvalidOperationException(
                            "Cannot access remote view, cause it is already unwrapped");
                    }

                    // Until unwrap, this is the view model Init got from the content controller.
                    // The lock stops a concurrent UnwrapVm from clearing it between the check
                    // above and this return.
                    return _remoteViewVm;
                }
            }
        }

        /// <summary>
        /// This getter and the ones below return the reference Init cached, with no further check.
        /// They cannot throw, and they stay valid after UnwrapVm.
        /// </summary>
        public IIconComponentPart IconComponentPart => _iconComponentPart;
        public IActivationController ActivationController => _activationController;
        public ISelectionController SelectionController => _selectionController;
        public ISizeComponentController SizeController => _sizeController;
        public IControlledSizeComponentController ResizeController => _resizeController;
        public IClosingController ClosingController => _closingController;
        public IUserAwareCloseRequestController UserAwareCloseRequestController => _userAwareCloseRequestController;
        public IViewButtonsComponentPart ViewButtonsController => _viewButtonsController;
        public IMenuComponentController MenuController => _menuController;
        public ITitleController TitleController => _titleController;
        public IVisibilityController VisibilityController => _visibilityController;
        /// <summary>
        /// Replayed, so a late subscriber still gets the latest window, but nothing flows until
        /// some caller connects it.
        /// </summary>
        public IConnectableObservable<IWindow> WindowFeed => _windowObservable;

        /// <summary>
        /// True when the component was given an original state, meaning the tab came back from a
        /// saved layout rather than being opened fresh.
        /// </summary>
        public bool IsHostTabRestoredFromLayout => _originalContentStatePart.OriginalContentState != null;
        /// <summary>
        /// Metadata is obtained through the same TryGetController lookup as the controllers, so it
        /// is also mandatory.
        /// </summary>
        public ComponentMetadata ComponentMetadata => _componentMetadata;

        /// <summary>
        /// Resolved on each call rather than cached in Init; it throws if the component does not
        /// offer the part.
        /// </summary>
        public IWindowStrategyControllerPart ResolveWindowStrategyControllerPart()
        {
            // Because this part is not resolved in Init, a component that lacks it still yields a
            // valid set. The failure only appears when this method is called.
            if (!_uiComponent.TryGetController(out IWindowStrategyControllerPart windowStrategyControllerPart))
            {
                throw new InvalidOperationException(
                    $"Cannot resolve WindowStrategyControllerPart for client {_remoteViewId}");
            }

            return windowStrategyControllerPart;
        }

        /// <summary>
        /// Looked up on each call, like the strategy part, and throws when the component exposes no
        /// window.
        /// </summary>
        public IWindow ResolveWindow()
        {
            // As with the strategy part, a component without a window can still be wrapped by
            // ExtractControllers. Only callers of this method see the exception, and each call
            // repeats the lookup.
            if (!_uiComponent.TryGetController(out IWindow window))
            {
                throw new InvalidOperationException($"Cannot resolve Window for client {_remoteViewId}");
            }

            return window;
        }

        public IContainerStateController ContainerStateController => _containerStateController;
        public ITitleOverrideController TitleOverrideController => _titleOverrideController;
        
        public ITabBadgeController BadgeController => _badgeController;
        public ITabStatusColorController TabStatusColorController => _tabStatusColorController;

        public IVisualEffectsComponentController VisualEffectsComponentController => _visualEffectsComponentController;

        public IContentSerializerPart ContentSerializationPart => _contentSerializerPart;
        public IContentSizeComponentController ContentSizeController => _contentSizeComponentController;

        /// <summary>
        /// The only way to obtain an instance. If Init throws, the partly filled object is dropped
        /// and the caller gets the exception, never a partial set.
        /// </summary>
        public static IRemoteViewControllerSet ExtractControllers(IUiComponent uiComponent, UiKey remoteViewId)
        {
            var result = new RemoteViewControllerSet(uiComponent, remoteViewId);
            result.Init();
            return result;
        }

        /// <summary>
        /// Every lookup is mandatory: the first missing controller throws and the set is never
        /// returned.
        /// </summary>
        private void Init()
        {
            // Lookups run in this fixed order, and the first missing one decides the message. For
            // example, a component lacking both the title and the menu controller reports only
            // TitleController.
            if (!_uiComponent.TryGetController(out _visibilityController))
            {
                throw new InvalidOperationException(
                    $"Cannot create VisibilityController for client {_remoteViewId}");
            }

            if (!_uiComponent.TryGetController(out _titleController))
            {
                throw new InvalidOperationException(
                    $"Cannot create TitleController for client {_remoteViewId}");
            }

            if (!_uiComponent.TryGetController(out _menuController))
            {
                throw new InvalidOperationException(
                    $"Cannot create MenuController for client {_remoteViewId}");
            }

            if (!_uiComponent.TryGetController(out _viewButtonsController))
            {
                throw new InvalidOperationException(
                    $"Cannot create ViewButtonsController for client {_remoteViewId}");
            }

            if (!_uiComponent.TryGetController(out _closingController))
            {
                throw new InvalidOperationException(
                    $"Cannot create ClosingController for client {_remoteViewId}");
            }

            if (!_uiComponent.TryGetController(out _userAwareCloseRequestController))
            {
                throw new InvalidOperationException(
                    "Cannot create UserAwareCloseRequestController for client " + _remoteViewId);
            }

            // The content controller is kept in a local variable, not a field, because it is
            // needed only to reach the view model.
            if (!_uiComponent.TryGetController(out IContentController contentController))
            {
                throw new InvalidOperationException(
                    $"Cannot create ContentController for client {_remoteViewId}");
            }

            // The view model is taken from the content controller, not from the component itself,
            // so the content controller must be resolved first.
            if (!contentController.TryGetContent(out _remoteViewVm))
            {
                throw new InvalidOperationException(
                    $"Cannot create RemoteViewVm for client {_remoteViewId}");
            }

            if (!_uiComponent.TryGetController(out _resizeController))
            {
                throw new InvalidOperationException(
                    $"Cannot create ControlledSizeComponentController for client {_remoteViewId}");
            }

            if (!_uiComponent.TryGetController(out _sizeController))
            {
                throw new InvalidOperationException(
                    $"Cannot create SizeComponentController for client {_remoteViewId}");
            }

            if (!_uiComponent.TryGetController(out _activationController))
            {
                throw new InvalidOperationException(
                    $"Cannot create ActivationController for client {_remoteViewId}");
            }

            if (!_uiComponent.TryGetController(out _selectionController))
            {
                throw new InvalidOperationException(
                    $"Cannot create SelectionController for client {_remoteViewId}");
            }

            if (!_uiComponent.TryGetController(out _iconComponentPart))
            {
                throw new InvalidOperationException(
                    $"Cannot create IconController for client {_remoteViewId}");
            }

            // Required here even though only IsHostTabRestoredFromLayout reads it, so that
            // property can dereference the part without a null check.
            if (!_uiComponent.TryGetController(out _originalContentStatePart))
            {
                throw new InvalidOperationException(
                    $"Cannot create OriginalContentStatePart for client {_remoteViewId}");
            }

            if (!_uiComponent.TryGetController(out _componentMetadata))
            {
                throw new InvalidOperationException(
                    $"Cannot create ComponentMetadata for client {_remoteViewId}");
            }

            if (!_uiComponent.TryGetController(out _contentSerializerPart))
            {
                throw new InvalidOperationException(
                    $"Cannot create Content serializer part for client {_remoteViewId}");
            }

            if (!_uiComponent.TryGetController(out _contentSizeComponentController))
            {
                throw new InvalidOperationException(
                    $"Cannot create ContentSizeComponentController for client {_remoteViewId}");
            }

            if (!_uiComponent.TryGetController(out _visualEffectsComponentController))
            {
                throw new InvalidOperationException(
                    $"Cannot create VisualEffectsComponentController for client {_remoteViewId}");
            }

            if (!_uiComponent.TryGetController(out _containerStateController))
            {
                throw new InvalidOperationException(
                    "Cannot create ContainerStateController for client " + _remoteViewId);
            }

            if (!_uiComponent.TryGetController(out _titleOverrideController))
            {
                throw new InvalidOperationException(
                    "Cannot create TitleOverrideController for client " + _remoteViewId);
            }

            if (!_uiComponent.TryGetController(out _badgeController))
            {
                throw new InvalidOperationException(
                    "Cannot create BadgeController for client " + _remoteViewId);
            }

            if (!_uiComponent.TryGetController(out _tabStatusColorController))
            {
                throw new InvalidOperationException(
                    "Cannot create TabStatusColorController for client " + _remoteViewId);
            }

            // Resolved last and as a plain IObservable. Only the wrapped stream built from it is
            // stored, not this raw one.
            if (!_uiComponent.TryGetController(out IObservable<IWindow> windowObservable))
            {
                throw new InvalidOperationException(
                    $"Cannot create IObservable<IWindow> for client {_remoteViewId}");
            }

            // Null windows are filtered out and only the most recent window is replayed.
            _windowObservable = windowObservable.Where(w => w != null).Replay(1);
        }
    }
}
