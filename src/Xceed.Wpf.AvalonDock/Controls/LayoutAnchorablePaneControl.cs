/*
 * Presents a LayoutAnchorablePane model as a tab strip whose items are the pane's anchorables. The
 * constructor binds the control's own and inherited properties to pane properties, making the pane
 * the single source of state. When gestures are enabled, it also attaches keyboard behaviors that
 * forward key combinations to the pane's commands. At run time, the control writes its measured
 * size back into the model and marks the selected anchorable active on focus or clicks. When a
 * drag leaves the header panel, the dragged tab is handed to the pane's drop-out manager so it can
 * start a floating window.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using BrariVan.Common;
using BrariVan.Controls.Behaviors;
using BrariVan.Controls.TabViewControl;
using BrariVan.Shell.Contracts.Modularity;
using Xceed.Wpf.AvalonDock.Layout;
using GarlaTro.Contracts;
using ILayoutPositionableElementWithActualSize = Xceed.Wpf.AvalonDock.Layout.ILayoutPositionableElementWithActualSize;
using TabStatusColor = GarlaTro.UI.Contracts.Modularity.Controllers.TabStatusColor.TabStatusColor;
#nullable enable
namespace Xceed.Wpf.AvalonDock.Controls;

/// <summary>
/// Tab view for one anchorable pane; a constructed instance is always tied to the single model
/// passed to its constructor.
/// </summary>
public class LayoutAnchorablePaneControl : TabViewControl, ILayoutControl
{
    public static readonly DependencyProperty AnchorableHeaderTemplateProperty;
    public static readonly DependencyProperty AnchorableHeaderTemplateSelectorProperty;
    public static readonly DependencyProperty IsDirectlyHostedInFloatingWindowProperty;
    public static readonly DependencyProperty IsSinglePaneContainerProperty;
    public static readonly DependencyProperty SelectedTabStatusColorProperty;
    /// <summary>
    /// Property names of LayoutAnchorablePane used as binding paths, computed once from property
    /// lambdas in the static constructor instead of written as literal strings.
    /// </summary>
    private static readonly string ChildrenPropertyName;
    private static readonly string IsDirectlyHostedInFloatingWindowPropertyName;
    private static readonly string IsSinglePaneContainerPropertyName;
    private static readonly string AddTabCommandPropertyName;
    private static readonly string DockableIdPropertyName;
    private static readonly string TabEditorPropertyName;
    private static readonly string IsRibbonWindowLoadedPropertyName;
    private static readonly string IsNavigationEnabledPropertyName;
    private static readonly string IsAppLaunchEnabledPropertyName;
    private static readonly string SelectedTabStatusColorPropertyName;
    private static readonly string SelectedContentIndexPropertyName;
    /// <summary>
    /// Assigned once in the constructor after the Guard check, and read by every event handler
    /// without a null test.
    /// </summary>
    private readonly LayoutAnchorablePane _model;
    /// <summary>
    /// Header part of the current template; null until OnApplyTemplate runs and replaced each time
    /// a template is applied.
    /// </summary>
    private Panel? _tabHeaderPanel;

    /// <summary>
    /// Registers the dependency properties with their defaults (null templates, false flags,
    /// default status color) and resolves the binding paths before any instance is built.
    /// </summary>
    static LayoutAnchorablePaneControl()
    {
        AnchorableHeaderTemplateProperty = DependencyProperty.Register("AnchorableHeaderTemplate", typeof(DataTemplate), typeof(LayoutAnchorablePaneControl), new PropertyMetadata(null));
        AnchorableHeaderTemplateSelectorProperty = DependencyProperty.Register("AnchorableHeaderTemplateSelector", typeof(DataTemplateSelector), typeof(LayoutAnchorablePaneControl), new PropertyMetadata(null));
        IsDirectlyHostedInFloatingWindowProperty = DependencyProperty.Register("IsDirectlyHostedInFloatingWindow", typeof(bool), typeof(LayoutAnchorablePaneControl), new PropertyMetadata(false));
        IsSinglePaneContainerProperty = DependencyProperty.Register("IsSinglePaneContainer", typeof(bool), typeof(LayoutAnchorablePaneControl), new PropertyMetadata(false));
        SelectedTabStatusColorProperty = DependencyProperty.Register("SelectedTabStatusColor", typeof(TabStatusColor), typeof(LayoutAnchorablePaneControl), new PropertyMetadata(default(TabStatusColor)));
        ChildrenPropertyName = ExpressionExtensions.GetParameterName<LayoutAnchorablePane, ObservableCollection<LayoutAnchorable>>(p => p.Children);
        IsDirectlyHostedInFloatingWindowPropertyName = ExpressionExtensions.GetParameterName<LayoutAnchorablePane, bool>(p => p.IsDirectlyHostedInFloatingWindow);
        IsSinglePaneContainerPropertyName = ExpressionExtensions.GetParameterName<LayoutAnchorablePane, bool>(p => p.IsSinglePaneContainer);
        AddTabCommandPropertyName = ExpressionExtensions.GetParameterName<LayoutAnchorablePane, ICommand>(p => p.AddTabCommand);
        DockableIdPropertyName = ExpressionExtensions.GetParameterName<LayoutAnchorablePane, UiKey>(p => p.DockableId);
        TabEditorPropertyName = ExpressionExtensions.GetParameterName<LayoutAnchorablePane, ITabEditorViewModel>(p => p.TabEditor);
        IsRibbonWindowLoadedPropertyName = ExpressionExtensions.GetParameterName<LayoutAnchorablePane, bool>(p => p.IsRibbonWindowLoaded);
        IsNavigationEnabledPropertyName = ExpressionExtensions.GetParameterName<LayoutAnchorablePane, bool>(p => p.IsNavigationEnabled);
        IsAppLaunchEnabledPropertyName = ExpressionExtensions.GetParameterName<LayoutAnchorablePane, bool>(p => p.IsAppLaunchEnabled);
        SelectedTabStatusColorPropertyName = ExpressionExtensions.GetParameterName<LayoutAnchorablePane, TabStatusColor>(p => p.SelectedTabStatusColor);
        SelectedContentIndexPropertyName = ExpressionExtensions.GetParameterName<LayoutAnchorablePane, int>(p => p.SelectedContentIndex);
        // Makes the theme look up a style keyed on this exact type, instead of inheriting
        // TabViewControl's style.
        DefaultStyleKeyProperty.OverrideMetadata(typeof(LayoutAnchorablePaneControl), new FrameworkPropertyMetadata(typeof(LayoutAnchorablePaneControl)));
        // The pane itself takes no focus; keyboard focus goes to the elements inside it.
        FocusableProperty.OverrideMetadata(typeof(LayoutAnchorablePaneControl), new FrameworkPropertyMetadata(false));
        // The inherited tab header panel is hidden by default for this type; a style or local
        // value can still turn it on.
        ShowTabHeaderPanelProperty.OverrideMetadata(typeof(LayoutAnchorablePaneControl), new FrameworkPropertyMetadata(false));
    }

    /// <summary>
    /// Exposes the pane as the generic layout model for ILayoutControl; it returns the same
    /// instance as Pane.
    /// </summary>
    Xceed.Wpf.AvalonDock.Layout.ILayoutElement Xceed.Wpf.AvalonDock.Layout.ILayoutControl.Model => _model;

    public DataTemplate AnchorableHeaderTemplate
    {
        get
        {
            return (DataTemplate)GetValue(AnchorableHeaderTemplateProperty);
        }
        set
        {
            SetValue(AnchorableHeaderTemplateProperty, value);
        }
    }

    public DataTemplateSelector AnchorableHeaderTemplateSelector
    {
        get
        {
            return (DataTemplateSelector)GetValue(AnchorableHeaderTemplateSelectorProperty);
        }
        set
        {
            SetValue(AnchorableHeaderTemplateSelectorProperty, value);
        }
    }

    /// <summary>
    /// Mirrors the pane's flag through a one-way binding made in the constructor; assigning a value
    /// through this setter replaces that binding with a local value.
    /// </summary>
    public bool IsDirectlyHostedInFloatingWindow
    {
        get
        {
            return (bool)GetValue(IsDirectlyHostedInFloatingWindowProperty);
        }
        set
        {
            SetValue(IsDirectlyHostedInFloatingWindowProperty, value);
        }
    }

    /// <summary>
    /// Bound from the pane like the property above, so a local assignment also drops its binding.
    /// </summary>
    public bool IsSinglePaneContainer
    {
        get
        {
            return (bool)GetValue(IsSinglePaneContainerProperty);
        }
        set
        {
            SetValue(IsSinglePaneContainerProperty, value);
        }
    }

    /// <summary>
    /// Typed access to the same object that ILayoutControl.Model returns.
    /// </summary>
    internal LayoutAnchorablePane Pane => _model;

    /// <summary>
    /// Read-only from code; its value only arrives through the binding to the pane's
    /// SelectedTabStatusColor.
    /// </summary>
    public TabStatusColor SelectedTabStatusColor => (TabStatusColor)GetValue(SelectedTabStatusColorProperty);

    /// <summary>
    /// Binds the control to the pane, optionally attaches keyboard gestures, and hooks resizing;
    /// model is checked by Guard before any binding is made.
    /// </summary>
    internal LayoutAnchorablePaneControl(LayoutAnchorablePane model, bool enableGestures)
    {
        Guard.ArgumentIsNotNull(model, "model");
        _model = model;
        // Items are the pane's Children collection itself, so adding or removing an anchorable in
        // the pane adds or removes a tab; each item gets its container from
        // GetContainerForItemOverride.
        SetBinding(global::System.Windows.Controls.ItemsControl.ItemsSourceProperty, new Binding(ChildrenPropertyName)
        {
            Source = model
        });
        SetBinding(IsDirectlyHostedInFloatingWindowProperty, new Binding(IsDirectlyHostedInFloatingWindowPropertyName)
        {
            Source = model
        });
        SetBinding(IsSinglePaneContainerProperty, new Binding(IsSinglePaneContainerPropertyName)
        {
            Source = model
        });
        SetBinding(TabViewControl.AddTabCommandProperty, new Binding(AddTabCommandPropertyName)
        {
            Source = model
        });
        // The pane's DockableId travels with the add-tab command as its tag; one-way, so the
        // control never writes an id back to the pane.
        SetBinding(TabViewControl.AddTabCommandTagProperty, new Binding(DockableIdPropertyName)
        {
            Mode = BindingMode.OneWay,
            Source = model
        });
        SetBinding(TabViewControl.TabEditorProperty, new Binding(TabEditorPropertyName)
        {
            Source = model
        });
        SetBinding(TabViewControl.IsRibbonWindowLoadedProperty, new Binding(IsRibbonWindowLoadedPropertyName)
        {
            Source = model
        });
        SetBinding(TabViewControl.IsNavigationEnabledProperty, new Binding(IsNavigationEnabledPropertyName)
        {
            Source = model
        });
        SetBinding(TabViewControl.IsAppLaunchEnabledProperty, new Binding(IsAppLaunchEnabledPropertyName)
        {
            Source = model
        });
        SetBinding(SelectedTabStatusColorProperty, new Binding(SelectedTabStatusColorPropertyName)
        {
            Source = model
        });
        // The tab strip shows the pane's selected tab, and a tab picked in the strip becomes the
        // pane's selection. Bound after ItemsSource, so the index refers to the pane's children.
        SetBinding(global::System.Windows.Controls.Primitives.Selector.SelectedIndexProperty, new Binding(SelectedContentIndexPropertyName)
        {
            Mode = BindingMode.TwoWay,
            Source = model
        });
        // Each gesture pairs a key combination with a pane command through a one-way binding, so
        // the gesture follows the command if the pane replaces it: Ctrl+Tab next tab,
        // Ctrl+Shift+Tab previous, Alt+Shift+L share, Ctrl+T add, Ctrl+F4 close.
        if (enableGestures)
        {
            var nextTabGesture = new CommandOnGlobalGestureBehavior
            {
                Key = Key.Tab,
                Modifiers = ModifierKeys.Control
            };
            BindingOperations.SetBinding(nextTabGesture, CommandOnGlobalGestureBehavior.CommandProperty, new Binding
            {
                Source = model,
                Path = new global::System.Windows.PropertyPath(Nameof<LayoutAnchorablePane>.Property<ICommand>(lap => lap.ActivateNextTabCommand), Array.Empty<object>()),
                Mode = BindingMode.OneWay
            });
            // Attaching makes the behavior start acting for this control; the binding is set
            // first, so the command is in place when it starts.
            nextTabGesture.Attach(this);
            var previousTabGesture = new CommandOnGlobalGestureBehavior
            {
                Key = Key.Tab,
                Modifiers = ModifierKeys.Control | ModifierKeys.Shift
            };
            BindingOperations.SetBinding(previousTabGesture, CommandOnGlobalGestureBehavior.CommandProperty, new Binding
            {
                Source = model,
                Path = new global::System.Windows.PropertyPath(Nameof<LayoutAnchorablePane>.Property<ICommand>(lap => lap.ActivatePreviousTabCommand), Array.Empty<object>()),
                Mode = BindingMode.OneWay
            });
            previousTabGesture.Attach(this);
            var shareTabGesture = new CommandOnGlobalGestureBehavior
            {
                Key = Key.L,
                Modifiers = ModifierKeys.Alt | ModifierKeys.Shift
            };
            BindingOperations.SetBinding(shareTabGesture, CommandOnGlobalGestureBehavior.CommandProperty, new Binding
            {
                Source = model,
                Path = new global::System.Windows.PropertyPath(Nameof<LayoutAnchorablePane>.Property<ICommand>(lap => lap.ShareCurrentTabCommand), Array.Empty<object>()),
                Mode = BindingMode.OneWay
            });
            shareTabGesture.Attach(this);
            // Uses the same AddTabCommand path that is bound to AddTabCommandProperty above.
            var addTabGesture = new CommandOnGlobalGestureBehavior
            {
                Key = Key.T,
                Modifiers = ModifierKeys.Control
            };
            BindingOperations.SetBinding(addTabGesture, CommandOnGlobalGestureBehavior.CommandProperty, new Binding
            {
                Source = model,
                Path = new global::System.Windows.PropertyPath(Nameof<LayoutAnchorablePane>.Property<ICommand>(lap => lap.AddTabCommand), Array.Empty<object>()),
                Mode = BindingMode.OneWay
            });
            addTabGesture.Attach(this);
            var closeTabGesture = new CommandOnGlobalGestureBehavior
            {
                Key = Key.F4,
                Modifiers = ModifierKeys.Control
            };
            BindingOperations.SetBinding(closeTabGesture, CommandOnGlobalGestureBehavior.CommandProperty, new Binding
            {
                Source = model,
                Path = new global::System.Windows.PropertyPath(Nameof<LayoutAnchorablePane>.Property<ICommand>(lap => lap.CloseTabCommand), Array.Empty<object>()),
                Mode = BindingMode.OneWay
            });
            closeTabGesture.Attach(this);
        }
        // Every size change pushes the new actual size into the model; the null arguments are
        // ignored by OnLayoutUpdated.
        base.SizeChanged += delegate
        {
            OnLayoutUpdated(null, null);
        };
    }

    /// <summary>
    /// Wraps each anchorable in a LayoutAnchorableTabViewItem instead of the base container type.
    /// </summary>
    protected override DependencyObject GetContainerForItemOverride()
    {
        return new LayoutAnchorableTabViewItem();
    }

    /// <summary>
    /// The template must contain a Panel named HeaderPanel, because the result of FindName is cast
    /// and used directly.
    /// </summary>
    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        // Detach from the panel of the previous template first, so reapplying a template leaves no
        // handler on the old panel and never subscribes twice.
        if (_tabHeaderPanel != null)
        {
            _tabHeaderPanel.MouseLeave -= TabHeaderPanelMouseLeave;
        }
        _tabHeaderPanel = (Panel)base.Template.FindName("HeaderPanel", this);
        _tabHeaderPanel.MouseLeave += TabHeaderPanelMouseLeave;
    }

    /// <summary>
    /// Keyboard focus anywhere in the pane activates the selected anchorable before the base
    /// handling runs; with no selection, nothing is activated.
    /// </summary>
    protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
    {
        if (_model.SelectedContent != null)
        {
            _model.SelectedContent.IsActive = true;
        }
        base.OnGotKeyboardFocus(e);
    }

    /// <summary>
    /// Runs the base handling first and activates the selection only if the base did not mark the
    /// click handled, so clicks consumed by the tab strip do not activate it.
    /// </summary>
    protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
    {
        base.OnMouseLeftButtonDown(e);
        if (!e.Handled && _model.SelectedContent != null)
        {
            _model.SelectedContent.IsActive = true;
        }
    }

    /// <summary>
    /// Same rule as the left button: a right click the base did not handle activates the selected
    /// anchorable.
    /// </summary>
    protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
    {
        base.OnMouseRightButtonDown(e);
        if (!e.Handled && _model.SelectedContent != null)
        {
            _model.SelectedContent.IsActive = true;
        }
    }

    /// <summary>
    /// Static because it reads only the shared dragging item and the event data, never this
    /// instance.
    /// </summary>
    private static void TabHeaderPanelMouseLeave(object sender, MouseEventArgs e)
    {
        LayoutAnchorableTabItem draggingItem = LayoutAnchorableTabItem.GetDraggingItem();
        // A drag leaves the header only while the left button is still down and a visible tab is
        // being dragged; otherwise leaving the panel does nothing.
        if (e.LeftButton == MouseButtonState.Pressed && draggingItem != null && draggingItem.IsVisible)
        {
            // The shared dragging item is cleared before the floating window starts, so a later
            // MouseLeave during the same drag finds no item and does not start a second window.
            LayoutAnchorableTabItem.ResetDraggingItem();
            draggingItem.Model.DropOutManager.StartDraggingFloatingWindowForContent(draggingItem.Model);
        }
    }

    /// <summary>
    /// Copies the rendered size into the model through the positionable-element interface; for
    /// example, a resize to 300 by 200 stores ActualWidth 300 and ActualHeight 200.
    /// </summary>
    private void OnLayoutUpdated(object? sender, EventArgs? e)
    {
        ILayoutPositionableElementWithActualSize model = _model;
        model.ActualWidth = base.ActualWidth;
        model.ActualHeight = base.ActualHeight;
    }
}
