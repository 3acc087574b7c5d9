/*
 * On click, collapses ElementToCollapse and, when the button belongs to a TabControl template,
 * clears the tab selection by setting SelectedIndex to -1. With no ElementToCollapse set, the
 * click does nothing.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace BrariVan.Controls.Behaviors
{
	public class CollapseOnClickBehavior : Behavior<Button>
	{
		public static readonly DependencyProperty ElementToCollapseProperty = DependencyProperty.Register("ElementToCollapse", typeof(FrameworkElement), typeof(CollapseOnClickBehavior), new PropertyMetadata(default(FrameworkElement)));

		public FrameworkElement ElementToCollapse
		{
			get { return (FrameworkElement)GetValue(ElementToCollapseProperty); }
			set { SetValue(ElementToCollapseProperty, value); }
		}
		
		protected override void OnAttached()
		{
			base.OnAttached();
			AssociatedObject.Click += AssociatedObjectClick;
		}

		protected override void OnDetaching()
		{
			AssociatedObject.Click -= AssociatedObjectClick;
			base.OnDetaching();
		}

		private void AssociatedObjectClick(object sender, RoutedEventArgs routedEventArgs)
		{
			if(ElementToCollapse != null)
			{
				ElementToCollapse.Visibility = Visibility.Collapsed;
				TabControl parentTab = FindParentTab();
				if(parentTab != null)
				{
					parentTab.SelectedIndex = -1;
					return;
				}
			}
		}

		TabControl FindParentTab()
		{
		  // Only the direct templated parent is checked, so a button inside tab content or inside
		  // another control's template finds no TabControl.
		  return AssociatedObject.TemplatedParent as TabControl;
		}
	}
}
