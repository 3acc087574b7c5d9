/*
 * Registers this control's own type as its default style key, so WPF looks for a theme style keyed
 * by this type rather than Control's.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarlaTro.Magneto.UI.Windows
{
	internal sealed class DefaultMagnetoContainerComponentTabbedContentViewModelView : Control
	{
		static DefaultMagnetoContainerComponentTabbedContentViewModelView()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DefaultMagnetoContainerComponentTabbedContentViewModelView), new FrameworkPropertyMetadata(typeof(DefaultMagnetoContainerComponentTabbedContentViewModelView)));
		}
	}
}
