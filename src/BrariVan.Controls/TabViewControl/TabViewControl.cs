/*
 * A WPF tab control that wraps each item in a TabViewItem container and keeps several derived
 * read-only flags in step with its items. Each items change runs OnItemsChanged, which recomputes
 * HasSingleItem, the add-button visibility, the selected index and IsDeletionSupported, in that
 * order. The add-button flag is also recomputed when AddTabCommand, MaxTabCount,
 * IsNavigationEnabled or IsAppLaunchEnabled changes, and it is true only while all four allow it.
 * A per-instance DefaultDeleteTabCommand passes its parameter to ExecuteDeleteTabCommand, which
 * keeps the last tab unless CanCloseLastTab is set. The remaining dependency properties have no
 * change callbacks in this class and are only stored.
 */
using BrariVan.Common;
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace BrariVan.Controls.TabViewControl
{
    /// <summary>
    /// Extends TabControl with its own container type, selection rules and add/delete support.
    /// TabViewItem is used both as the generated container and as the type that
    /// IsItemItsOwnContainerOverride recognises.
    /// </summary>
    public class TabViewControl : TabControl
    {
        /// <summary>
        /// The change callback recomputes ComputedIsAddTabButtonVisible, so setting this to null
        /// hides the add button and setting a command can show it again.
        /// </summary>
        public static readonly DependencyProperty AddTabCommandProperty = DependencyProperty.Register("AddTabCommand", typeof(ICommand), typeof(TabViewControl), new PropertyMetadata(null, OnAddTabCommandPropertyChanged));
        public static readonly DependencyProperty TabEditorProperty = DependencyProperty.Register("TabEditor", typeof(ITabEditorViewModel), typeof(TabViewControl));
        public static readonly DependencyProperty DeleteTabCommandProperty = DependencyProperty.Register("DeleteTabCommand", typeof(ICommand), typeof(TabViewControl), new FrameworkPropertyMetadata(null));
        /// <summary>
        /// Read-only property, written once per instance by the constructor through this key. Its
        /// value is the DelegateCommand that routes to ExecuteDeleteTabCommand.
        /// </summary>
        public static readonly DependencyPropertyKey DefaultDeleteTabCommandProperty = DependencyProperty.RegisterReadOnly("DefaultDeleteTabCommand", typeof(ICommand), typeof(TabViewControl), new PropertyMetadata(null));
        public static readonly DependencyProperty AddTabCommandParameterProperty = DependencyProperty.Register("AddTabCommandParameter", typeof(object), typeof(TabViewControl), new PropertyMetadata(null));
        public static readonly DependencyProperty AddTabCommandTargetProperty = DependencyProperty.Register("AddTabCommandTarget", typeof(IInputElement), typeof(TabViewControl), new PropertyMetadata(null));
        public static readonly DependencyProperty AddTabCommandTagProperty = DependencyProperty.Register("AddTabCommandTag", typeof(object), typeof(TabViewControl), new PropertyMetadata(null));
        /// <summary>
        /// The default of int.MaxValue means the tab count never hides the add button. A value of 0
        /// or below always hides it, because Items.Count is never negative. Each change recomputes
        /// the button's visibility.
        /// </summary>
        public static readonly DependencyProperty MaxTabCountProperty = DependencyProperty.Register("MaxTabCount", typeof(int), typeof(TabViewControl), new PropertyMetadata(int.MaxValue, OnMaxTabCountPropertyChanged));
        /// <summary>
        /// Read-only result of ComputeAddButtonVisibility, false until the first recompute.
        /// RefreshAddButtonVisibility is its only writer.
        /// </summary>
        public static readonly DependencyPropertyKey ComputedIsAddTabButtonVisibleProperty = DependencyProperty.RegisterReadOnly("ComputedIsAddTabButtonVisible", typeof(bool), typeof(TabViewControl), new PropertyMetadata(false));
        public static readonly DependencyProperty IsRibbonWindowLoadedProperty = DependencyProperty.Register("IsRibbonWindowLoaded", typeof(bool), typeof(TabViewControl), new PropertyMetadata(false));
        /// <summary>
        /// Read by ExecuteDeleteTabCommand. While this stays false, a delete request is ignored
        /// whenever exactly one item remains.
        /// </summary>
        public static readonly DependencyProperty CanCloseLastTabProperty = DependencyProperty.Register("CanCloseLastTab", typeof(bool), typeof(TabViewControl), new PropertyMetadata(false));
        /// <summary>
        /// The default is NaN, which WPF's Width treats as automatic sizing.
        /// </summary>
        public static readonly DependencyProperty TabHeaderWidthProperty = DependencyProperty.Register("TabHeaderWidth", typeof(double), typeof(TabViewControl), new PropertyMetadata(double.NaN));
        /// <summary>
        /// The default is an absolute length of zero pixels.
        /// </summary>
        public static readonly DependencyProperty PlaceholderWidthProperty = DependencyProperty.Register("PlaceholderWidth", typeof(GridLength), typeof(TabViewControl), new PropertyMetadata(new GridLength(0.0)));
        public static readonly DependencyProperty TabButtonStyleProperty = DependencyProperty.Register("TabButtonStyle", typeof(Style), typeof(TabViewControl), new PropertyMetadata(null));
        public static readonly DependencyProperty SaveTitleButtonStyleProperty = DependencyProperty.Register("SaveTitleButtonStyle", typeof(Style), typeof(TabViewControl), new PropertyMetadata(null));
        public static readonly DependencyProperty TitleEditorTextBoxStyleProperty = DependencyProperty.Register("TitleEditorTextBoxStyle", typeof(Style), typeof(TabViewControl), new PropertyMetadata(null));
        public static readonly DependencyProperty ShowCloseButtonsProperty = DependencyProperty.Register("ShowCloseButtons", typeof(bool), typeof(TabViewControl), new PropertyMetadata(true));
        public static readonly DependencyProperty ShowTabHeaderPanelProperty = DependencyProperty.Register("ShowTabHeaderPanel", typeof(bool), typeof(TabViewControl), new PropertyMetadata(true));
        public static readonly DependencyProperty HeaderBackgroundBrushProperty = DependencyProperty.Register("HeaderBackgroundBrush", typeof(Brush), typeof(TabViewControl), new PropertyMetadata(null));
        public static readonly DependencyProperty HeaderStyleProperty = DependencyProperty.Register("HeaderStyle", typeof(Style), typeof(TabViewControl), new PropertyMetadata(null));
        public static readonly DependencyProperty TabStripStyleProperty = DependencyProperty.Register("TabStripStyle", typeof(Style), typeof(TabViewControl), new PropertyMetadata(null));
        public static readonly DependencyProperty TabPanelHeightProperty = DependencyProperty.Register("TabPanelHeight", typeof(double), typeof(TabViewControl), new PropertyMetadata(0.0));
        public static readonly DependencyProperty TabPanelMarginProperty = DependencyProperty.Register("TabPanelMargin", typeof(Thickness), typeof(TabViewControl), new PropertyMetadata(new Thickness()));
        public static readonly DependencyProperty TabHeaderHorizontalContentAlignmentProperty = DependencyProperty.Register("TabHeaderHorizontalContentAlignment", typeof(HorizontalAlignment), typeof(TabViewControl), new PropertyMetadata(HorizontalAlignment.Left));
        public static readonly DependencyProperty TabHeaderVericalContentAlignmentProperty = DependencyProperty.Register("TabHeaderVericalContentAlignment", typeof(VerticalAlignment), typeof(TabViewControl), new PropertyMetadata(VerticalAlignment.Top));
        public static readonly DependencyProperty TabStripProperty = DependencyProperty.Register("TabStrip", typeof(object), typeof(TabViewControl), new PropertyMetadata(null));
        public static readonly DependencyProperty TabStripTemplateProperty = DependencyProperty.Register("TabStripTemplate", typeof(DataTemplate), typeof(TabViewControl), new PropertyMetadata(null));
        public static readonly DependencyProperty TabStripTemplateSelectorProperty = DependencyProperty.Register("TabStripTemplateSelector", typeof(DataTemplateSelector), typeof(TabViewControl), new PropertyMetadata(null));
        public static readonly DependencyProperty TabBarPanelProperty = DependencyProperty.Register("TabBarPanel", typeof(object), typeof(TabViewControl), new PropertyMetadata(null));
        public static readonly DependencyProperty TabBarPanelTemplateProperty = DependencyProperty.Register("TabBarPanelTemplate", typeof(DataTemplate), typeof(TabViewControl), new PropertyMetadata(null));
        public static readonly DependencyProperty TabBarPanelTemplateSelectorProperty = DependencyProperty.Register("TabBarPanelTemplateSelector", typeof(DataTemplateSelector), typeof(TabViewControl), new PropertyMetadata(null));
        public static readonly DependencyProperty TabsHorizontalAlignmentProperty = DependencyProperty.Register("TabsHorizontalAlignment", typeof(HorizontalAlignment), typeof(TabViewControl), new PropertyMetadata(HorizontalAlignment.Left));
        public static readonly DependencyProperty ContentHostPaddingProperty = DependencyProperty.Register("ContentHostPadding", typeof(Thickness), typeof(TabViewControl), new PropertyMetadata(new Thickness(0.0)));
        public static readonly DependencyProperty ContentHostMarginProperty = DependencyProperty.Register("ContentHostMargin", typeof(Thickness), typeof(TabViewControl), new PropertyMetadata(new Thickness(0.0)));
        /// <summary>
        /// Assigned in the static constructor from IsDeletionSupportedPropertyKey, so it has no
        /// initializer here.
        /// </summary>
        public static readonly DependencyProperty IsDeletionSupportedProperty;
        /// <summary>
        /// Assigned in the static constructor from HasSingleItemPropertyKey.
        /// </summary>
        public static readonly DependencyProperty HasSingleItemProperty;
        public static readonly DependencyProperty PlaceholderProperty = DependencyProperty.Register("Placeholder", typeof(object), typeof(TabViewControl), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty PlaceholderContentTemplateProperty = DependencyProperty.Register("PlaceholderContentTemplate", typeof(DataTemplate), typeof(TabViewControl), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty PlaceholderContentTemplateSelectorProperty = DependencyProperty.Register("PlaceholderContentTemplateSelector", typeof(DataTemplateSelector), typeof(TabViewControl), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty PlaceholderContentStringFormatProperty = DependencyProperty.Register("PlaceholderContentStringFormat", typeof(string), typeof(TabViewControl), new FrameworkPropertyMetadata(null));
        private static readonly DependencyPropertyKey IsDeletionSupportedPropertyKey;
        private static readonly DependencyPropertyKey HasSingleItemPropertyKey;

        /// <summary>
        /// The keys must be registered before their DependencyProperty is read at the end. Reading
        /// them earlier would dereference a null key and make the type initializer throw. The
        /// DefaultStyleKey override makes WPF look up the theme style keyed by this type instead of
        /// TabControl's style.
        /// </summary>
        static TabViewControl()
        {
            // The default of true holds until the first items change computes the real value.
            IsDeletionSupportedPropertyKey = DependencyProperty.RegisterReadOnly("IsDeletionSupported", typeof(bool), typeof(TabViewControl), new PropertyMetadata(true));
            // No default value is given here, so WPF uses default(bool), which is false.
            HasSingleItemPropertyKey = DependencyProperty.RegisterReadOnly("HasSingleItem", typeof(bool), typeof(TabViewControl), new PropertyMetadata());
            // Registered here rather than with an initializer. Its callback recomputes add-button
            // visibility.
            IsNavigationEnabledProperty = DependencyProperty.Register("IsNavigationEnabled", typeof(bool), typeof(TabViewControl), new PropertyMetadata(true, OnIsNavigationEnabledPropertyChanged));
            // The callback recomputes add-button visibility, the same as for IsNavigationEnabled.
            IsAppLaunchEnabledProperty = DependencyProperty.Register("IsAppLaunchEnabled", typeof(bool), typeof(TabViewControl), new PropertyMetadata(true, IsAppLaunchEnabledPropertyChanged));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TabViewControl), new FrameworkPropertyMetadata(typeof(TabViewControl)));
            IsDeletionSupportedProperty = IsDeletionSupportedPropertyKey.DependencyProperty;
            HasSingleItemProperty = HasSingleItemPropertyKey.DependencyProperty;
        }

        /// <summary>
        /// Each instance gets its own delete command, because the delegate is bound to this
        /// instance's ExecuteDeleteTabCommand and therefore to this control's Items.
        /// </summary>
        public TabViewControl()
        {
            DefaultDeleteTabCommand = new DelegateCommand<object>(ExecuteDeleteTabCommand);
        }

        /// <summary>
        /// Null hides the add button. See ComputeAddButtonVisibility.
        /// </summary>
        public ICommand AddTabCommand
        {
            get
            {
                return (ICommand)GetValue(AddTabCommandProperty);
            }
            set
            {
                SetValue(AddTabCommandProperty, value);
            }
        }

        /// <summary>
        /// Has no initializer; the static constructor assigns it.
        /// </summary>
        public static readonly DependencyProperty IsNavigationEnabledProperty;

        /// <summary>
        /// When false, the add button is hidden regardless of the other conditions.
        /// </summary>
        public bool IsNavigationEnabled
        {
            get
            {
                return (bool)GetValue(IsNavigationEnabledProperty);
            }
            set
            {
                SetValue(IsNavigationEnabledProperty, value);
            }
        }

        public static readonly DependencyProperty IsAppLaunchEnabledProperty;

        /// <summary>
        /// When false, the add button is hidden regardless of the other conditions.
        /// </summary>
        public bool IsAppLaunchEnabled
        {
            get
            {
                return (bool)GetValue(IsAppLaunchEnabledProperty);
            }
            set
            {
                SetValue(IsAppLaunchEnabledProperty, value);
            }
        }

        public ITabEditorViewModel TabEditor
        {
            get
            {
                return (ITabEditorViewModel)GetValue(TabEditorProperty);
            }
            set
            {
                SetValue(TabEditorProperty, value);
            }
        }

        public ICommand DeleteTabCommand
        {
            get
            {
                return (ICommand)GetValue(DeleteTabCommandProperty);
            }
            set
            {
                SetValue(DeleteTabCommandProperty, value);
            }
        }

        /// <summary>
        /// Bind a tab's close action to this when no custom DeleteTabCommand is wanted. The private
        /// setter goes through the read-only key.
        /// </summary>
        public ICommand DefaultDeleteTabCommand
        {
            get
            {
                return (ICommand)GetValue(DefaultDeleteTabCommandProperty.DependencyProperty);
            }
            private set
            {
                SetValue(DefaultDeleteTabCommandProperty, value);
            }
        }

        public object AddTabCommandParameter
        {
            get
            {
                return GetValue(AddTabCommandParameterProperty);
            }
            set
            {
                SetValue(AddTabCommandParameterProperty, value);
            }
        }

        public IInputElement AddTabCommandTarget
        {
            get
            {
                return (IInputElement)GetValue(AddTabCommandTargetProperty);
            }
            set
            {
                SetValue(AddTabCommandTargetProperty, value);
            }
        }

        public object AddTabCommandTag
        {
            get
            {
                return GetValue(AddTabCommandTagProperty);
            }
            set
            {
                SetValue(AddTabCommandTagProperty, value);
            }
        }

        /// <summary>
        /// Upper limit on Items.Count for showing the add button. It does not stop items from being
        /// added in other ways.
        /// </summary>
        public int MaxTabCount
        {
            get
            {
                return (int)GetValue(MaxTabCountProperty);
            }
            set
            {
                SetValue(MaxTabCountProperty, value);
            }
        }

        public bool CanCloseLastTab
        {
            get
            {
                return (bool)GetValue(CanCloseLastTabProperty);
            }
            set
            {
                SetValue(CanCloseLastTabProperty, value);
            }
        }

        /// <summary>
        /// True only when Items.Count is exactly 1. It is updated after every items change.
        /// </summary>
        public bool HasSingleItem
        {
            get
            {
                return (bool)GetValue(HasSingleItemPropertyKey.DependencyProperty);
            }
            private set
            {
                SetValue(HasSingleItemPropertyKey, value);
            }
        }

        public double TabHeaderWidth
        {
            get
            {
                return (double)GetValue(TabHeaderWidthProperty);
            }
            set
            {
                SetValue(TabHeaderWidthProperty, value);
            }
        }

        public HorizontalAlignment TabHeaderHorizontalContentAlignment
        {
            get
            {
                return (HorizontalAlignment)GetValue(TabHeaderHorizontalContentAlignmentProperty);
            }
            set
            {
                SetValue(TabHeaderHorizontalContentAlignmentProperty, value);
            }
        }

        public VerticalAlignment TabHeaderVericalContentAlignment
        {
            get
            {
                return (VerticalAlignment)GetValue(TabHeaderVericalContentAlignmentProperty);
            }
            set
            {
                SetValue(TabHeaderVericalContentAlignmentProperty, value);
            }
        }

        public HorizontalAlignment TabsHorizontalAlignment
        {
            get
            {
                return (HorizontalAlignment)GetValue(TabsHorizontalAlignmentProperty);
            }
            set
            {
                SetValue(TabsHorizontalAlignmentProperty, value);
            }
        }

        /// <summary>
        /// Recomputed from AddTabCommand, MaxTabCount, IsNavigationEnabled, IsAppLaunchEnabled and
        /// the item count. The private setter goes through the read-only key.
        /// </summary>
        public bool ComputedIsAddTabButtonVisible
        {
            get
            {
                return (bool)GetValue(ComputedIsAddTabButtonVisibleProperty.DependencyProperty);
            }
            private set
            {
                SetValue(ComputedIsAddTabButtonVisibleProperty, value);
            }
        }

        public bool IsRibbonWindowLoaded
        {
            get
            {
                return (bool)GetValue(IsRibbonWindowLoadedProperty);
            }
            set
            {
                SetValue(IsRibbonWindowLoadedProperty, value);
            }
        }

        /// <summary>
        /// False only when ItemsSource is an IList with a fixed size, such as an array.
        /// </summary>
        public bool IsDeletionSupported
        {
            get
            {
                return (bool)GetValue(IsDeletionSupportedProperty);
            }
            private set
            {
                SetValue(IsDeletionSupportedPropertyKey, value);
            }
        }

        public GridLength PlaceholderWidth
        {
            get
            {
                return (GridLength)GetValue(PlaceholderWidthProperty);
            }
            set
            {
                SetValue(PlaceholderWidthProperty, value);
            }
        }

        public object Placeholder
        {
            get
            {
                return GetValue(PlaceholderProperty);
            }
            set
            {
                SetValue(PlaceholderProperty, value);
            }
        }

        public DataTemplate PlaceholderContentTemplate
        {
            get
            {
                return (DataTemplate)GetValue(PlaceholderContentTemplateProperty);
            }
            set
            {
                SetValue(PlaceholderContentTemplateProperty, value);
            }
        }

        public DataTemplateSelector PlaceholderContentTemplateSelector
        {
            get
            {
                return (DataTemplateSelector)GetValue(PlaceholderContentTemplateSelectorProperty);
            }
            set
            {
                SetValue(PlaceholderContentTemplateSelectorProperty, value);
            }
        }

        public string PlaceholderContentStringFormat
        {
            get
            {
                return (string)GetValue(PlaceholderContentStringFormatProperty);
            }
            set
            {
                SetValue(PlaceholderContentStringFormatProperty, value);
            }
        }

        public Style TabButtonStyle
        {
            get
            {
                return (Style)GetValue(TabButtonStyleProperty);
            }
            set
            {
                SetValue(TabButtonStyleProperty, value);
            }
        }

        public Style SaveTitleButtonStyle
        {
            get
            {
                return (Style)GetValue(SaveTitleButtonStyleProperty);
            }
            set
            {
                SetValue(SaveTitleButtonStyleProperty, value);
            }
        }

        public Style TitleEditorTextBoxStyle
        {
            get
            {
                return (Style)GetValue(TitleEditorTextBoxStyleProperty);
            }
            set
            {
                SetValue(TitleEditorTextBoxStyleProperty, value);
            }
        }

        public bool ShowCloseButtons
        {
            get
            {
                return (bool)GetValue(ShowCloseButtonsProperty);
            }
            set
            {
                SetValue(ShowCloseButtonsProperty, value);
            }
        }

        public bool ShowTabHeaderPanel
        {
            get
            {
                return (bool)GetValue(ShowTabHeaderPanelProperty);
            }
            set
            {
                SetValue(ShowTabHeaderPanelProperty, value);
            }
        }

        public Brush HeaderBackgroundBrush
        {
            get
            {
                return (Brush)GetValue(HeaderBackgroundBrushProperty);
            }
            set
            {
                SetValue(HeaderBackgroundBrushProperty, value);
            }
        }

        public Style HeaderStyle
        {
            get
            {
                return (Style)GetValue(HeaderStyleProperty);
            }
            set
            {
                SetValue(HeaderStyleProperty, value);
            }
        }

        public Style TabStripStyle
        {
            get
            {
                return (Style)GetValue(TabStripStyleProperty);
            }
            set
            {
                SetValue(TabStripStyleProperty, value);
            }
        }

        public double TabPanelHeight
        {
            get
            {
                return (double)GetValue(TabPanelHeightProperty);
            }
            set
            {
                SetValue(TabPanelHeightProperty, value);
            }
        }

        public Thickness TabPanelMargin
        {
            get
            {
                return (Thickness)GetValue(TabPanelMarginProperty);
            }
            set
            {
                SetValue(TabPanelMarginProperty, value);
            }
        }

        public object TabStrip
        {
            get
            {
                return GetValue(TabStripProperty);
            }
            set
            {
                SetValue(TabStripProperty, value);
            }
        }

        public DataTemplate TabStripTemplate
        {
            get
            {
                return (DataTemplate)GetValue(TabStripTemplateProperty);
            }
            set
            {
                SetValue(TabStripTemplateProperty, value);
            }
        }

        public DataTemplateSelector TabStripTemplateSelector
        {
            get
            {
                return (DataTemplateSelector)GetValue(TabStripTemplateSelectorProperty);
            }
            set
            {
                SetValue(TabStripTemplateSelectorProperty, value);
            }
        }

        public object TabBarPanel
        {
            get
            {
                return GetValue(TabBarPanelProperty);
            }
            set
            {
                SetValue(TabBarPanelProperty, value);
            }
        }

        public DataTemplate TabBarPanelTemplate
        {
            get
            {
                return (DataTemplate)GetValue(TabBarPanelTemplateProperty);
            }
            set
            {
                SetValue(TabBarPanelTemplateProperty, value);
            }
        }

        public DataTemplateSelector TabBarPanelTemplateSelector
        {
            get
            {
                return (DataTemplateSelector)GetValue(TabBarPanelTemplateSelectorProperty);
            }
            set
            {
                SetValue(TabBarPanelTemplateSelectorProperty, value);
            }
        }

        public Thickness ContentHostPadding
        {
            get
            {
                return (Thickness)GetValue(ContentHostPaddingProperty);
            }
            set
            {
                SetValue(ContentHostPaddingProperty, value);
            }
        }

        public Thickness ContentHostMargin
        {
            get
            {
                return (Thickness)GetValue(ContentHostMarginProperty);
            }
            set
            {
                SetValue(ContentHostMarginProperty, value);
            }
        }

        /// <summary>
        /// The base call runs first, so TabControl's own handling of the change finishes before
        /// UpdateSelectedItem overwrites SelectedIndex.
        /// </summary>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            // An empty collection gives false here, as do two or more items.
            HasSingleItem = (Items != null) && Items.Count == 1;
            // The item count feeds the MaxTabCount check, so every add or remove re-evaluates the
            // add button.
            RefreshAddButtonVisibility();
            UpdateSelectedItem(e.Action, Items);
            // A null ItemsSource (items added directly) or an ItemsSource that is not an IList
            // both yield null here. Either case counts as deletable.
            IList itemsSource = ItemsSource as IList;
            // Example: an int[] bound as ItemsSource reports IsFixedSize as true, so
            // IsDeletionSupported becomes false. A List<T> reports false for IsFixedSize, so
            // deletion stays supported.
            IsDeletionSupported = (itemsSource == null || !itemsSource.IsFixedSize);
        }

        /// <summary>
        /// Items that are already TabViewItems are shown directly. Any other item is wrapped by
        /// GetContainerForItemOverride.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TabViewItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TabViewItem();
        }

        /// <summary>
        /// The index chosen depends on the kind of change. Add selects the last position. Reset
        /// selects the last item whose container reports IsSelected. Every other action keeps a
        /// valid index or falls back to the first tab. The emptiness check reads Items, not the
        /// items argument.
        /// </summary>
        protected virtual void UpdateSelectedItem(NotifyCollectionChangedAction collectionChangedAction, IList items)
        {
            // With no items there is nothing to select, so the selection is cleared with -1.
            if (Items == null || Items.Count == 0)
            {
                SelectedIndex = -1;
                return;
            }
            switch (collectionChangedAction)
            {
                // The last position is selected even when the new item was inserted elsewhere.
                // Example: inserting at index 0 of a list that now holds 3 items still sets
                // SelectedIndex to 2.
                case NotifyCollectionChangedAction.Add:
                    SelectedIndex = items.Count - 1;
                    break;
                // If several containers report IsSelected, the highest index wins. If none do,
                // SelectedIndex keeps whatever value the base class left.
                case NotifyCollectionChangedAction.Reset:
                    for (int i = 0; i < items.Count; i++)
                    {
                        object item = items[i];
                        TabViewItem tabViewItem = item as TabViewItem;
                        if (tabViewItem == null)
                        {
                            // After a Reset, containers may not exist yet, and ContainerFromItem
                            // would return null for them. Generating them first lets their
                            // IsSelected be read.
                            EnsureChildrenGenerated();
                            tabViewItem = ItemContainerGenerator.ContainerFromItem(item) as TabViewItem;
                        }
                        if (tabViewItem != null && tabViewItem.IsSelected)
                        {
                            SelectedIndex = i;
                        }
                    }
                    break;
                default:
                    // Covers Remove, Replace and Move. Example: removing the selected tab can
                    // leave SelectedIndex at -1, and this then selects index 0. A valid index such
                    // as 2 is kept unchanged.
                    SelectedIndex = ((SelectedIndex >= 0) ? SelectedIndex : 0);
                    break;
            }
        }

        /// <summary>
        /// Each static callback below only casts the sender and forwards to the matching instance
        /// handler.
        /// </summary>
        private static void OnAddTabCommandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TabViewControl)d).OnAddTabCommandPropertyChanged();
        }

        private static void OnIsNavigationEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TabViewControl)d).OnIsNavigationEnabledPropertyChanged();
        }

        private static void IsAppLaunchEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TabViewControl)d).OnIsAppLaunchEnabledPropertyChanged();
        }

        private static void OnMaxTabCountPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TabViewControl)d).OnMaxTabCountPropertyChanged();
        }

        /// <summary>
        /// Each of the four instance handlers below reruns the same visibility computation.
        /// </summary>
        private void OnAddTabCommandPropertyChanged()
        {
            RefreshAddButtonVisibility();
        }

        private void OnIsNavigationEnabledPropertyChanged()
        {
            RefreshAddButtonVisibility();
        }

        private void OnIsAppLaunchEnabledPropertyChanged()
        {
            RefreshAddButtonVisibility();
        }

        private void OnMaxTabCountPropertyChanged()
        {
            RefreshAddButtonVisibility();
        }

        /// <summary>
        /// This is the only place that writes ComputedIsAddTabButtonVisible.
        /// </summary>
        private void RefreshAddButtonVisibility()
        {
            ComputedIsAddTabButtonVisible = ComputeAddButtonVisibility();
        }

        /// <summary>
        /// Containers are generated only when generation has not started. If it is in progress,
        /// finished or in error, this returns and relies on the existing containers.
        /// </summary>
        private void EnsureChildrenGenerated()
        {
            if (ItemContainerGenerator.Status != GeneratorStatus.NotStarted)
            {
                return;
            }
            IItemContainerGenerator itemContainerGenerator = ItemContainerGenerator;
            // Position (-1, 0) with Forward direction starts at the first item. Disposing the
            // returned scope ends the generation pass.
            using (itemContainerGenerator.StartAt(new GeneratorPosition(-1, 0), GeneratorDirection.Forward))
            {
                UIElement uIElement;
                // The loop stops when GenerateNext returns null, which happens when items run out
                // or when a generated container is not a UIElement.
                while ((uIElement = (itemContainerGenerator.GenerateNext() as UIElement)) != null)
                {
                    // Preparing each container applies its item and styling, so its IsSelected
                    // state is meaningful when UpdateSelectedItem reads it.
                    itemContainerGenerator.PrepareItemContainer(uIElement);
                }
            }
        }

        /// <summary>
        /// The add button is shown only if every check passes. The order of the checks only decides
        /// which one returns first. Example: with a command set, MaxTabCount 5 and both enable
        /// flags true, 4 items gives true and 5 items gives false.
        /// </summary>
        private bool ComputeAddButtonVisibility()
        {
            if (AddTabCommand == null)
            {
                return false;
            }
            if (Items.Count >= MaxTabCount)
            {
                return false;
            }
            if (!IsNavigationEnabled)
            {
                return false;
            }
            if (!IsAppLaunchEnabled)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The item comes from the command parameter. A request made while exactly one item remains
        /// is dropped unless CanCloseLastTab is true.
        /// </summary>
        private void ExecuteDeleteTabCommand(object item)
        {
            if (Items.Count == 1 && !CanCloseLastTab)
            {
                return;
            }
            // ItemsSource, which may be null, and Items are both passed along, so the helper can
            // remove the item from whichever one holds it. If the removal changes Items,
            // OnItemsChanged then recomputes the selection and the flags.
            ItemsControlUtilities.DeleteItem(ItemsSource, Items, item);
        }
    }
}
