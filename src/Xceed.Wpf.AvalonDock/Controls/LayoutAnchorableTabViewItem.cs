/*
 * A tab header control for an anchorable that copies the anchorable's active state, badge and
 * status color into its own dependency properties, so its template can bind to them. Everything is
 * driven by DataContext: each time it becomes a LayoutAnchorable, one-way bindings to that object
 * are set and replace any earlier ones on the same properties.
 */
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation;
using Xceed.Wpf.AvalonDock.Layout;
using BrariVan.Controls.TabViewControl;
using GarlaTro.UI.Contracts.Modularity.Controllers.Badges;
using GarlaTro.UI.Contracts.Modularity.Controllers.TabStatusColor;
using System.Windows.Data;
using System.Windows.Automation.Peers;
using GarlaTro.Contracts;

namespace Xceed.Wpf.AvalonDock.Controls
{
    public class LayoutAnchorableTabViewItem : TabViewItem
    {
        static LayoutAnchorableTabViewItem()
        {
            // Without this override WPF would keep applying the TabViewItem style; this makes the
            // theme look up a style keyed by this type instead.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LayoutAnchorableTabViewItem), new FrameworkPropertyMetadata(typeof(LayoutAnchorableTabViewItem)));
        }

        public LayoutAnchorableTabViewItem()
        {
            // The anchorable only reaches this item through DataContext, so the bindings are made
            // in the handler rather than here.
            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// IsActive Dependency Property
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(LayoutAnchorableTabViewItem));

        /// <summary>
        /// Fed by a one-way binding; assigning it directly stores a local value that replaces the
        /// binding, so later changes on the anchorable stop showing.
        /// </summary>
        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        /// <summary>
        /// Badge Dependency Property
        /// </summary>
        public static readonly DependencyProperty BadgeProperty =
            DependencyProperty.Register("Badge", typeof(ITabBadge), typeof(LayoutAnchorableTabViewItem));

        public ITabBadge Badge
        {
            get { return (ITabBadge)GetValue(BadgeProperty); }
            set { SetValue(BadgeProperty, value); }
        }

        /// <summary>
        /// TabStatusColor Dependency Property
        /// </summary>
        public static readonly DependencyProperty TabStatusColorProperty =
            DependencyProperty.Register("TabStatusColor", typeof(TabStatusColor), typeof(LayoutAnchorableTabViewItem));

        public TabStatusColor TabStatusColor
        {
            get { return (TabStatusColor)GetValue(TabStatusColorProperty); }
            set { SetValue(TabStatusColorProperty, value); }
        }

        void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any other new value, including null, leaves the bindings to the previous anchorable
            // in place.
            if (e.NewValue is LayoutAnchorable layoutAnchorable)
            {
                BindLayoutAnchorable(layoutAnchorable);
            }
        }

        void BindLayoutAnchorable(LayoutAnchorable layoutAnchorable)
        {
            // Each binding names the anchorable as its Source, so it does not rely on DataContext
            // inheritance.
            var isActiveBinding = new Binding
            {
                Path = new PropertyPath(Nameof<LayoutAnchorable>.Property(la => la.IsActive)),
                Source = layoutAnchorable,
                Mode = BindingMode.OneWay
            };
            SetBinding(IsActiveProperty, isActiveBinding);

            var badgeBinding = new Binding
            {
                Path = new PropertyPath(Nameof<LayoutAnchorable>.Property(la => la.Badge)),
                Source = layoutAnchorable,
                Mode = BindingMode.OneWay
            };
            SetBinding(BadgeProperty, badgeBinding);

            // Unlike the two above, this path is a literal string, so renaming the property on
            // LayoutAnchorable would not fail at compile time and the property would silently keep
            // its default.
            var tabStatusColorBinding = new Binding
            {
                Path = new PropertyPath("TabStatusColor"),
                Source = layoutAnchorable,
                Mode = BindingMode.OneWay,
            };
            SetBinding(TabStatusColorProperty, tabStatusColorBinding);
        }
    }
}
