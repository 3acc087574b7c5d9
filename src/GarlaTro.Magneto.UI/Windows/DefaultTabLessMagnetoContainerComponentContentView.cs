/*
 * Registers this control's own type as its default style key, so WPF looks for a theme style keyed
 * by this type.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarlaTro.Magneto.UI.Windows
{
	internal sealed class DefaultTabLessMagnetoContainerComponentContentView : Control
	{
		static DefaultTabLessMagnetoContainerComponentContentView()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DefaultTabLessMagnetoContainerComponentContentView), new FrameworkPropertyMetadata(typeof(DefaultTabLessMagnetoContainerComponentContentView)));
		}
	}
}
