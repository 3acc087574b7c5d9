/*
 * Extends the tab item with dependency properties for content, brushes and chrome styles, and
 * keeps a reference to the nearest enclosing TabViewControl up to date. The static constructor
 * registers every property with a null default and redirects the default style lookup to this
 * type. Each time the item's visual parent changes, it searches its ancestors again for the owning
 * control. The brush and style properties are only stored here; nothing in this class reads them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BrariVan.Controls.TabViewControl
{
	public class TabViewItem : TabItem
	{
		/// <summary>
		/// Assigned in the static constructor rather than at declaration; the type initializer sets
		/// all nine before any instance or wrapper property can use them.
		/// </summary>
		public static readonly DependencyProperty TabContentProperty;
		public static readonly DependencyProperty ParentTabViewControlProperty;
		public static readonly DependencyProperty MouseOverBackgroundProperty;
		public static readonly DependencyProperty MouseOverBorderBrushProperty;
		public static readonly DependencyProperty SelectedBackgroundProperty;
		public static readonly DependencyProperty SelectedBorderBrushProperty;
		public static readonly DependencyProperty TabChromeStyleProperty;
		public static readonly DependencyProperty TabChromeSelectedStyleProperty;
		public static readonly DependencyProperty TabChromeHoveredStyleProperty;

		static TabViewItem()
		{
			// Each registration uses PropertyMetadata with a null default, so none of these
			// properties affect measure or arrange or inherit down the tree, and unset values read
			// back as null.
			TabContentProperty = DependencyProperty.Register(nameof(TabContent), typeof(object), typeof(TabViewItem), new PropertyMetadata(null));
			ParentTabViewControlProperty = DependencyProperty.Register(nameof(ParentTabViewControl), typeof(TabViewControl), typeof(TabViewItem), new PropertyMetadata(null));
			MouseOverBackgroundProperty = DependencyProperty.Register(nameof(MouseOverBackground), typeof(Brush), typeof(TabViewItem), new PropertyMetadata(null));
			MouseOverBorderBrushProperty = DependencyProperty.Register(nameof(MouseOverBorderBrush), typeof(Brush), typeof(TabViewItem), new PropertyMetadata(null));
			SelectedBackgroundProperty = DependencyProperty.Register(nameof(SelectedBackground), typeof(Brush), typeof(TabViewItem), new PropertyMetadata(null));
			SelectedBorderBrushProperty = DependencyProperty.Register(nameof(SelectedBorderBrush), typeof(Brush), typeof(TabViewItem), new PropertyMetadata(null));
			TabChromeStyleProperty = DependencyProperty.Register(nameof(TabChromeStyle), typeof(Style), typeof(TabViewItem), new PropertyMetadata(null));
			TabChromeSelectedStyleProperty = DependencyProperty.Register(nameof(TabChromeSelectedStyle), typeof(Style), typeof(TabViewItem), new PropertyMetadata(null));
			TabChromeHoveredStyleProperty = DependencyProperty.Register(nameof(TabChromeHoveredStyle), typeof(Style), typeof(TabViewItem), new PropertyMetadata(null));

			// Without this override the item would keep TabItem's default style key and render
			// with the stock tab style instead of a style keyed by TabViewItem.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(TabViewItem), new FrameworkPropertyMetadata(typeof(TabViewItem)));
		}

		public object TabContent
		{
			get
			{
				return GetValue(TabContentProperty);
			}
			set
			{
				SetValue(TabContentProperty, value);
			}
		}

		/// <summary>
		/// Set by OnVisualParentChanged, so a value assigned from outside is replaced on the next
		/// parent change.
		/// </summary>
		public TabViewControl ParentTabViewControl
		{
			get
			{
				return (TabViewControl)GetValue(ParentTabViewControlProperty);
			}
			set
			{
				SetValue(ParentTabViewControlProperty, value);
			}
		}

		public Style TabChromeStyle
		{
			get
			{
				return (Style)GetValue(TabChromeStyleProperty);
			}
			set
			{
				SetValue(TabChromeStyleProperty, value);
			}
		}

		public Brush SelectedBorderBrush
		{
			get
			{
				return (Brush)GetValue(SelectedBorderBrushProperty);
			}
			set
			{
				SetValue(SelectedBorderBrushProperty, value);
			}
		}

		public Brush SelectedBackground
		{
			get
			{
				return (Brush)GetValue(SelectedBackgroundProperty);
			}
			set
			{
				SetValue(SelectedBackgroundProperty, value);
			}
		}

		public Brush MouseOverBorderBrush
		{
			get
			{
				return (Brush)GetValue(MouseOverBorderBrushProperty);
			}
			set
			{
				SetValue(MouseOverBorderBrushProperty, value);
			}
		}

		public Style TabChromeHoveredStyle
		{
			get
			{
				return (Style)GetValue(TabChromeHoveredStyleProperty);
			}
			set
			{
				SetValue(TabChromeHoveredStyleProperty, value);
			}
		}

		public Style TabChromeSelectedStyle
		{
			get
			{
				return (Style)GetValue(TabChromeSelectedStyleProperty);
			}
			set
			{
				SetValue(TabChromeSelectedStyleProperty, value);
			}
		}

		public Brush MouseOverBackground
		{
			get
			{
				return (Brush)GetValue(MouseOverBackgroundProperty);
			}
			set
			{
				SetValue(MouseOverBackgroundProperty, value);
			}
		}

		protected override void OnVisualParentChanged(DependencyObject oldParent)
		{
			base.OnVisualParentChanged(oldParent);
			// Searches upward from this item for a TabViewControl; when the helper reports none,
			// the property is cleared to null instead of keeping the previous owner.
			ParentTabViewControl = ViewUtilities.TryFindParentInVisualTree<TabViewControl>(this, out var parent) ? parent : null;
		}
	}
}
