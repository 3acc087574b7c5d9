/*
 * Closes the associated popup when the mouse is pressed anywhere inside the popup that contains
 * it, unless the press lands on this popup or on ExcludedSource, including their descendants. The
 * containing popup is looked up once at attach.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace BrariVan.Controls.Behaviors
{
	public class ClosePopupOnParentPopupClickBehavior : Behavior<Popup>
	{
		public static readonly DependencyProperty ExcludedSourceProperty = DependencyProperty.Register("ExcludedSource", typeof (FrameworkElement), typeof (ClosePopupOnParentPopupClickBehavior));

		public FrameworkElement ExcludedSource
		{
			get { return (FrameworkElement) GetValue(ExcludedSourceProperty); }
			set { SetValue(ExcludedSourceProperty, value); }
		}
		
		Popup _parentPopup;

		protected override void OnAttached()
		{
			base.OnAttached();
			// If no parent popup is reachable at attach time, _parentPopup stays null and nothing
			// is hooked.
			if (ViewUtilities.TryFindParent(AssociatedObject, out _parentPopup))
			{
				_parentPopup.PreviewMouseDown += ParentPopupPreviewMouseDown;
			}
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();
			if(_parentPopup != null)
			{
				_parentPopup.PreviewMouseDown -= ParentPopupPreviewMouseDown;
			}
		}

		void ParentPopupPreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			if(AssociatedObject.IsOpen)
			{
				bool isMouseHitOnMe = FindElementInTree(e, AssociatedObject);
				if(!isMouseHitOnMe)
				{
					bool isMouseHitOnExcludeSource =  ExcludedSource != null && FindElementInTree(e, ExcludedSource);
					if(!isMouseHitOnExcludeSource)
					{
						AssociatedObject.IsOpen = false;
					}
				}
			}
		}

		bool FindElementInTree(MouseButtonEventArgs e, FrameworkElement element)
		{
			// A press whose OriginalSource is not a FrameworkElement counts as outside both
			// elements.
			var originalSource = e.OriginalSource as FrameworkElement;
			if(originalSource != null)
			{
				DependencyObject dependencyObject;
				// Matches the element itself or any visual ancestor of the source.
				if(e.OriginalSource == element ||  ViewUtilities.TryFindParentInVisualTree(originalSource, p => p == element, out dependencyObject))
				{
					return true;
				}
			}

			return false;
		}
	}
}
