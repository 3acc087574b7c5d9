/*
 * Attaches three image sources to any UIElement, one each for a button's normal, hover and pressed
 * look, through get/set pairs that store the value on the element itself. The class only stores
 * and returns these values and reacts to no change, so any switching between the three images has
 * to be done by whatever reads them.
 */
using System.Windows;
using System.Windows.Media;

namespace BrariVan.Toolbar.Foundation.UI.Behaviors
{
	public class ButtonHelper
	{

		/// <summary>
		/// Each of the three defaults to null, so its getter returns null on an element where the
		/// matching setter was never called.
		/// </summary>
		public static readonly DependencyProperty ImageSourceProperty =
			DependencyProperty.RegisterAttached("ImageSource", typeof (ImageSource), typeof (ButtonHelper), new FrameworkPropertyMetadata(null));

		public static readonly DependencyProperty ImageSourceHoverProperty =
			DependencyProperty.RegisterAttached("ImageSourceHover", typeof(ImageSource), typeof(ButtonHelper), new FrameworkPropertyMetadata(null));

		public static readonly DependencyProperty ImageSourcePressedProperty =
			DependencyProperty.RegisterAttached("ImageSourcePressed", typeof(ImageSource), typeof(ButtonHelper), new FrameworkPropertyMetadata(null));


		public static void SetImageSource(UIElement uiElement, ImageSource imageSource)
		{
			uiElement.SetValue(ImageSourceProperty, imageSource);
		}

		public static ImageSource GetImageSource(UIElement uiElement)
		{
			return (ImageSource) uiElement.GetValue(ImageSourceProperty);
		}

		public static void SetImageSourceHover(UIElement uiElement, ImageSource imageSource)
		{
			uiElement.SetValue(ImageSourceHoverProperty, imageSource);
		}

		public static ImageSource GetImageSourceHover(UIElement uiElement)
		{
			return (ImageSource)uiElement.GetValue(ImageSourceHoverProperty);
		}

		public static void SetImageSourcePressed(UIElement uiElement, ImageSource imageSource)
		{
			uiElement.SetValue(ImageSourcePressedProperty, imageSource);
		}

		public static ImageSource GetImageSourcePressed(UIElement uiElement)
		{
			return (ImageSource)uiElement.GetValue(ImageSourcePressedProperty);
		}
	}
}
