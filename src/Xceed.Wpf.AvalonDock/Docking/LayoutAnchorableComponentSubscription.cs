/*
 * Ties a UI component's optional controllers to one docking anchorable in both directions. The
 * constructor looks up each controller, copies its current state (title, override flag, active
 * state, attention, badge, status color, edit permission) onto the anchorable and subscribes to
 * its change events. Anchorable events (closing, user close requests, title, override and editing
 * property changes) flow back to the controllers. Most component-driven updates run through the
 * supplied UI task scheduler; badge and status color are applied on whatever thread raises them.
 * Dispose swaps the volatile controller and subscription fields to null before detaching, and most
 * handlers recheck those fields, so they stop acting once disposal begins.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Contracts.Modularity.Controllers.Badges;
using GarlaTro.UI.Contracts.Modularity.Controllers.TabStatusColor;
using Guard = BrariVan.Common.Guard;
namespace Xceed.Wpf.AvalonDock.Docking
{
    internal sealed class LayoutAnchorableComponentSubscription : IDisposable
    {
        /// <summary>
        /// All four arguments are required, and Guard rejects a null one. Each TryGetController
        /// leaves its field null when the component lacks that controller, and every subscription
        /// below depends on the matching field. The three Rx subscriptions, including the
        /// tab-editor one, are created only when a title-override controller exists.
        /// </summary>
        public LayoutAnchorableComponentSubscription(BrariVan.Shell.Core.Modularity.IUiComponent component, Xceed.Wpf.AvalonDock.Layout.LayoutAnchorable layoutAnchorable, TaskScheduler uiTaskScheduler,
                                                     ILayoutAnchorableFlashingDeterminator flashingDeterminator)
        {
            Guard.ArgumentIsNotNull(component, "component");
            Guard.ArgumentIsNotNull(layoutAnchorable, "layoutAnchorable");
            Guard.ArgumentIsNotNull(uiTaskScheduler, "uiTaskScheduler");
            Guard.ArgumentIsNotNull(flashingDeterminator, "flashingDeterminator");

            _uiTaskScheduler = uiTaskScheduler;
            _flashingDeterminator = flashingDeterminator;
            // The handlers and Dispose reach the anchorable through this element's
            // ComponentLayoutElement rather than through the layoutAnchorable parameter.
            _dockingLayoutElement = new UiComponentDockingLayoutElement(component, layoutAnchorable);

            component.TryGetController(out _closingController);
            component.TryGetController(out _titleController);
            component.TryGetController(out _selectionController);
            component.TryGetController(out _activationController);

            component.TryGetController(out this._visualEffectsComponentController);

            component.TryGetController(out _titleOverrideController);
            // This controller is read only by the two user-close handlers. Those handlers are
            // attached only when a closing controller exists, so this one can still be null when
            // they run, and they check for that.
            component.TryGetController(out _userAwareCloseRequestController);
            component.TryGetController(out _tabBadgeController);
            component.TryGetController(out _tabStatusColorController);

            component.TryGetController(out _tabNavigationStatusController);

            if (_titleController != null)
            {
                _titleController.TitleChanged += OnComponentTitleChanged;
                // A null component title becomes an empty string. OnComponentTitleChanged applies
                // the same rule.
                layoutAnchorable.Title = _titleController.Title ?? string.Empty;
            }

            if (_titleOverrideController != null)
            {
                _titleOverrideController.IsTitleOverridenChanged += OnComponentTitleOverridenChanged;
                // The override flag is copied before the PropertyChanged subscriptions exist, so
                // this first assignment is not echoed back to the controller as SetTitleOverride
                // or ClearTitleOverrideFlag.
                layoutAnchorable.IsTitleOverriden = _titleOverrideController.IsTitleOverriden;

                // FromEventPattern adds a PropertyChanged handler when subscribed and removes it
                // when the returned IDisposable is disposed. Only IsTitleOverriden changes pass
                // the filter. Switching the override on pushes the anchorable's current title as
                // the override, and switching it off clears the controller's flag.
                _titleOverrideSubscription = Observable.FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(
                                                                                                                                handler => layoutAnchorable.PropertyChanged += handler,
                                                                                                                                handler => layoutAnchorable.PropertyChanged -= handler)
                                                       .Where(@event => @event.EventArgs.PropertyName == Wpf.AvalonDock.Layout.LayoutAnchorable.IsTitleOverridenProperty.Name)
                                                       .Subscribe(@event =>
                                                                  {
                                                                      var thisLayoutAnchorable = (Xceed.Wpf.AvalonDock.Layout.LayoutAnchorable) @event.Sender;
                                                                      if (thisLayoutAnchorable.IsTitleOverriden)
                                                                      {
                                                                          _titleOverrideController.SetTitleOverride(thisLayoutAnchorable.Title);
                                                                      }
                                                                      else
                                                                      {
                                                                          _titleOverrideController.ClearTitleOverrideFlag();
                                                                      }
                                                                  });

                // A title edit on the anchorable is sent to the controller only while the override
                // is on. With the override off, a title written by OnComponentTitleChanged is not
                // turned into an override.
                _titleSubscription = Observable.FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(
                                                                                                                        handler => layoutAnchorable.PropertyChanged += handler,
                                                                                                                        handler => layoutAnchorable.PropertyChanged -= handler)
                                               .Where(@event => @event.EventArgs.PropertyName == Wpf.AvalonDock.Layout.LayoutAnchorable.TitleProperty.Name)
                                               .Subscribe(@event =>
                                                          {
                                                              var thisLayoutAnchorable = (Xceed.Wpf.AvalonDock.Layout.LayoutAnchorable) @event.Sender;
                                                              if (thisLayoutAnchorable.IsTitleOverriden) _titleOverrideController.SetTitleOverride(thisLayoutAnchorable.Title);
                                                          });

                //select and set tab editor
                _tabEditorSubscription = Observable.FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(handler => layoutAnchorable.PropertyChanged += handler,
                                                                                                                            handler => layoutAnchorable.PropertyChanged -= handler)
                                                   .Where(@event => @event.EventArgs.PropertyName == Xceed.Wpf.AvalonDock.Layout.LayoutAnchorable.IsEditingTitleProperty.Name)
                                                   .Subscribe(@event =>
                                                              {
                                                                  var layoutAnchorableToBeEdited = (Xceed.Wpf.AvalonDock.Layout.LayoutAnchorable) @event.Sender;
                                                                  // The parent is cast directly to
                                                                  // LayoutAnchorablePane, so this expects the
                                                                  // anchorable to sit in such a pane. The pane's
                                                                  // TabEditor points at the anchorable while its title
                                                                  // is being edited and returns to null when editing
                                                                  // ends.
                                                                  var s = (Xceed.Wpf.AvalonDock.Layout.LayoutAnchorablePane) layoutAnchorableToBeEdited.Parent;
                                                                  if (layoutAnchorableToBeEdited.IsEditingTitle)
                                                                      s.TabEditor = layoutAnchorableToBeEdited;
                                                                  else
                                                                      s.TabEditor = null;
                                                              });
            }

            if (_closingController != null)
            {
                //Ensure that the close request is propagated all the way down to the user component
                layoutAnchorable.Closing += OnAnchorableClosing;
                // Both user-request events forward to the user-aware close request controller,
                // while Closing is answered by the closing controller itself.
                layoutAnchorable.CloseRequestedByUser += OnAnchorableCloseRequestedByUser;
                layoutAnchorable.CloseAllOtherTabsRequestedByUser += OnAnchorableCloseAllOtherTabsRequestedByUser;
            }

            if (_selectionController != null)
            {
                _selectionController.IsSelectedChanged += OnComponentSelectionChanged;
            }

            if (_activationController != null)
            {
                _activationController.IsActiveChanged += OnComponentIsActiveChanged;
                // The component's current active state is copied once here. Later changes arrive
                // through OnComponentIsActiveChanged.
                layoutAnchorable.IsActive = _activationController.IsActive;
            }

            if (_visualEffectsComponentController != null)
            {
                _visualEffectsComponentController.FlashingChanged += OnComponentControllerFlashingChanged;
                // Attention depends on both controllers. The activation controller is passed even
                // when it is null, so the determinator decides what a missing activation
                // controller means.
                layoutAnchorable.NeedsAttention = _flashingDeterminator.NeedsAttention(_visualEffectsComponentController, _activationController);
            }

            if (_tabBadgeController != null)
            {
                layoutAnchorable.Badge = _tabBadgeController.Badge;
                _tabBadgeController.BadgeChanged += OnTabBadgeChanged;
            }

            if (_tabStatusColorController != null)
            {
                layoutAnchorable.TabStatusColor = _tabStatusColorController.TabStatusColor;
                _tabStatusColorController.TabStatusColorChanged += OnTabStatusColorChanged;
            }

            if (_tabNavigationStatusController != null)
            {
                // IsEditAllowed mirrors IsWindowNavigationEnabled. The delegate ignores its bool
                // argument and rereads the controller. It is kept in a field so Dispose can remove
                // that same delegate instance.
                layoutAnchorable.IsEditAllowed = _tabNavigationStatusController.IsWindowNavigationEnabled;
                _onIsNavigationEnabledChanged = b => { layoutAnchorable.IsEditAllowed = _tabNavigationStatusController.IsWindowNavigationEnabled; };
                _tabNavigationStatusController.IsWindowNavigationStatusChanged += _onIsNavigationEnabledChanged;
            }
        }

        /// <summary>
        /// Exposes the component/anchorable pairing created in the constructor.
        /// </summary>
        public UiComponentDockingLayoutElement DockingLayoutElement
        {
            get { return _dockingLayoutElement; }
        }

        /// <summary>
        /// Every field is taken with Interlocked.Exchange before anything is detached. A second or
        /// overlapping call therefore receives nulls and skips each block, and handlers already
        /// queued on the UI scheduler see null fields and do nothing.
        /// </summary>
        public void Dispose()
        {
            var closingController = Interlocked.Exchange(ref _closingController, null);
            var titleController = Interlocked.Exchange(ref _titleController, null);
            var selectionController = Interlocked.Exchange(ref _selectionController, null);
            var activationController = Interlocked.Exchange(ref _activationController, null);
            var visualEffectsComponentController = Interlocked.Exchange(ref _visualEffectsComponentController, null);
            var titleOverrideController = Interlocked.Exchange(ref _titleOverrideController, null);

            var titleOverrideSubscription = Interlocked.Exchange(ref _titleOverrideSubscription, null);
            var titleSubscription = Interlocked.Exchange(ref _titleSubscription, null);
            var tabEditorSubscription = Interlocked.Exchange(ref _tabEditorSubscription, null);

            var tabBadgeController = Interlocked.Exchange(ref _tabBadgeController, null);
            var tabStatusColorController = Interlocked.Exchange(ref _tabStatusColorController, null);
            var tabNavigationStatusController = Interlocked.Exchange(ref _tabNavigationStatusController, null);

            // The closing handlers were attached only when a closing controller existed, so their
            // removal is keyed on the same controller.
            if (closingController != null)
            {
                _dockingLayoutElement.ComponentLayoutElement.Closing -= OnAnchorableClosing;
                _dockingLayoutElement.ComponentLayoutElement.CloseRequestedByUser -= OnAnchorableCloseRequestedByUser;
                _dockingLayoutElement.ComponentLayoutElement.CloseAllOtherTabsRequestedByUser -= OnAnchorableCloseAllOtherTabsRequestedByUser;
            }

            if (titleController != null)
            {
                titleController.TitleChanged -= OnComponentTitleChanged;
            }

            // Disposing each Rx subscription removes its PropertyChanged handler from the
            // anchorable.
            if (titleSubscription != null)
            {
                titleSubscription.Dispose();
            }

            if (titleOverrideSubscription != null)
            {
                titleOverrideSubscription.Dispose();
            }

            if (tabEditorSubscription != null)
            {
                tabEditorSubscription.Dispose();
            }

            if (titleOverrideController != null)
            {
                titleOverrideController.IsTitleOverridenChanged -= OnComponentTitleOverridenChanged;
            }

            if (selectionController != null)
            {
                selectionController.IsSelectedChanged -= OnComponentSelectionChanged;
            }

            if (activationController != null)
            {
                activationController.IsActiveChanged -= OnComponentIsActiveChanged;
            }

            if (visualEffectsComponentController != null)
            {
                visualEffectsComponentController.FlashingChanged -= OnComponentControllerFlashingChanged;
            }

            if (tabBadgeController != null)
            {
                tabBadgeController.BadgeChanged -= OnTabBadgeChanged;
            }

            if (tabStatusColorController != null)
            {
                tabStatusColorController.TabStatusColorChanged -= OnTabStatusColorChanged;
            }

            // The delegate field is assigned only together with the navigation controller. It is
            // checked as well so a null delegate is never passed to the event's remove accessor.
            if (tabNavigationStatusController != null && _onIsNavigationEnabledChanged != null)
            {
                tabNavigationStatusController.IsWindowNavigationStatusChanged -= _onIsNavigationEnabledChanged;
            }
        }

        #region Private Fields

        /// <summary>
        /// Handlers wrap their anchorable updates in TryStartSynchronously on this scheduler.
        /// </summary>
        private readonly TaskScheduler _uiTaskScheduler;
        /// <summary>
        /// Decides NeedsAttention from the visual-effects controller and the activation controller.
        /// It is consulted at construction, on activation changes and on flashing changes.
        /// </summary>
        private readonly ILayoutAnchorableFlashingDeterminator _flashingDeterminator;
        private readonly UiComponentDockingLayoutElement _dockingLayoutElement;

        /// <summary>
        /// These fields are written by the constructor and by Dispose and are read by handlers that
        /// may run on other threads. Most handlers copy a field to a local before the null check,
        /// so a field cleared by Dispose between the check and the use cannot cause a null
        /// dereference.
        /// </summary>
        private volatile Action<bool> _onIsNavigationEnabledChanged;
        private volatile IClosingController _closingController;
        private volatile IUserAwareCloseRequestController _userAwareCloseRequestController;
        private volatile ITitleController _titleController;
        private volatile ISelectionController _selectionController;
        private volatile IActivationController _activationController;
        private volatile IVisualEffectsComponentController _visualEffectsComponentController;
        private volatile ITitleOverrideController _titleOverrideController;
        private volatile ITabBadgeController _tabBadgeController;
        private volatile ITabStatusColorController _tabStatusColorController;
        private volatile IDisposable _titleOverrideSubscription;
        private volatile IDisposable _titleSubscription;
        private volatile IDisposable _tabEditorSubscription;
        private volatile ITabNavigationStatusController _tabNavigationStatusController;

        #endregion

        #region Private Event Handlers

        /// <summary>
        /// Forwards the user's close click. It is a no-op when the component has no user-aware
        /// close request controller.
        /// </summary>
        private void OnAnchorableCloseRequestedByUser()
        {
            var closeRequestController = _userAwareCloseRequestController;
            if (closeRequestController != null)
            {
                closeRequestController.RequestCloseByUser();
            }
        }

        private void OnAnchorableCloseAllOtherTabsRequestedByUser()
        {
            var closeRequestController = _userAwareCloseRequestController;
            if (closeRequestController != null)
            {
                closeRequestController.RequestCloseAllOtherTabsByUser();
            }
        }

        /// <summary>
        /// The result of Close() decides the outcome. For example, Close() returning false sets
        /// e.Cancel to true and the anchorable stays open. After Dispose the controller is null and
        /// e is left untouched.
        /// </summary>
        private void OnAnchorableClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var closingController = _closingController;
            if (closingController != null)
            {
                e.Cancel = !closingController.Close();
            }
        }

        /// <summary>
        /// Reads the title from the controller rather than from the event args, so the anchorable
        /// gets the value current when the scheduled work runs.
        /// </summary>
        private void OnComponentTitleChanged(object sender, PropertyChangedEventArgs<string> e)
        {
            _uiTaskScheduler.TryStartSynchronously(() =>
                                                   {
                                                       var titleController = _titleController;
                                                       if (titleController != null)
                                                       {
                                                           DockingLayoutElement.ComponentLayoutElement.Title = titleController.Title ?? string.Empty;
                                                       }
                                                   });
        }

        /// <summary>
        /// Only the anchorable's flag is updated here. The title-override subscription then sees
        /// that property change and calls back into the controller.
        /// </summary>
        private void OnComponentTitleOverridenChanged(object sender, EventArgs e)
        {
            _uiTaskScheduler.TryStartSynchronously(() =>
                                                   {
                                                       var titleOverrideController = _titleOverrideController;
                                                       if (titleOverrideController != null)
                                                       {
                                                           DockingLayoutElement.ComponentLayoutElement.IsTitleOverriden = titleOverrideController.IsTitleOverriden;
                                                       }
                                                   });
        }

        /// <summary>
        /// Only a change to selected is pushed, which sets IsSelected to true. When the controller
        /// reports false, the anchorable's IsSelected is left as it is.
        /// </summary>
        private void OnComponentSelectionChanged(object sender, PropertyChangedEventArgs<bool> e)
        {
            _uiTaskScheduler.TryStartSynchronously(() =>
                                                   {
                                                       var selectionController = _selectionController;
                                                       if (selectionController != null)
                                                       {
                                                           if (selectionController.IsSelected)
                                                               DockingLayoutElement.ComponentLayoutElement.IsSelected = selectionController.IsSelected;
                                                       }
                                                   });
        }

        /// <summary>
        /// As with selection, only becoming active is copied to the anchorable. The attention check
        /// runs on every change, though. When the determinator reports no attention is needed, the
        /// component's flashing is stopped by assigning a FlashStop descriptor.
        /// </summary>
        private void OnComponentIsActiveChanged(object sender, PropertyChangedEventArgs<bool> e)
        {
            _uiTaskScheduler.TryStartSynchronously(() =>
                                                   {
                                                       var activationController = _activationController;
                                                       if (activationController != null)
                                                       {
                                                           if (activationController.IsActive)
                                                               DockingLayoutElement.ComponentLayoutElement.IsActive = activationController.IsActive;
                                                       }

                                                       //Clear flashing stuff immediately
                                                       var visualEffectsComponentController = _visualEffectsComponentController;
                                                       if (visualEffectsComponentController != null && !_flashingDeterminator.NeedsAttention(visualEffectsComponentController, _activationController))
                                                       {
                                                           visualEffectsComponentController.FlashingDescriptor = new FlashingDescriptor(GarlaTro.UI.WinAPI.FlashWindowOptions.FlashStop,
                                                                                                                                         uint.MaxValue,
                                                                                                                                         0);
                                                       }
                                                   });
        }

        /// <summary>
        /// The field is read directly rather than copied to a local. NeedsAttention is reset to
        /// false before the recomputed value is written, so a value that stays true is still set
        /// anew after passing through false.
        /// </summary>
        void OnComponentControllerFlashingChanged(object sender, PropertyChangedEventArgs<FlashingDescriptor> propertyChangedEventArgs)
        {
            _uiTaskScheduler.TryStartSynchronously(() =>
                                                   {
                                                       if (_visualEffectsComponentController != null)
                                                       {
                                                           DockingLayoutElement.ComponentLayoutElement.NeedsAttention = false;
                                                           DockingLayoutElement.ComponentLayoutElement.NeedsAttention = _flashingDeterminator.NeedsAttention(_visualEffectsComponentController, _activationController);
                                                       }
                                                   });
        }

        /// <summary>
        /// Applies the event's NewValue without rereading the controller and without going through
        /// the UI scheduler, unlike the handlers above.
        /// </summary>
        private void OnTabBadgeChanged(object sender, PropertyChangedEventArgs<ITabBadge> args)
        {
            DockingLayoutElement.ComponentLayoutElement.Badge = args.NewValue;
        }

        /// <summary>
        /// Like the badge handler, this sets the event's new color directly on the raising thread.
        /// </summary>
        private void OnTabStatusColorChanged(object sender, PropertyChangedEventArgs<TabStatusColor> args)
        {
            DockingLayoutElement.ComponentLayoutElement.TabStatusColor = args.NewValue;
        }

        #endregion
    }
}
