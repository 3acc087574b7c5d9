/*
 * Declares an attached Geometry property for any UIElement with static get and set accessors; it
 * defaults to null and takes effect only where a style or template binds to it.
 */
using System.Windows;
using System.Windows.Media;

namespace BrariVan.Controls.Behaviors
{
	public static class ButtonHelper
	{
		public static readonly DependencyProperty IconGeometryProperty =
				DependencyProperty.RegisterAttached(
						"IconGeometry",
						typeof(Geometry),
						typeof(ButtonHelper),
						new FrameworkPropertyMetadata(null));

		public static void SetIconGeometry(
				UIElement uiElement,
				Geometry iconGeometry)
		{
			uiElement.SetValue(IconGeometryProperty, iconGeometry);
		}

		public static Geometry GetIconGeometry(
				UIElement uiElement)
		{
			return (Geometry)uiElement.GetValue(IconGeometryProperty);
		}
	}
}
