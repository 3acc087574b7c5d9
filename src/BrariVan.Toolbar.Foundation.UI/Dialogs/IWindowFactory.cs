/*
 * Contract for building non-null windows: dialog windows from dialog view models, and splash
 * windows from any property-changed view model plus a splash type.
 */
using System.ComponentModel;
using BrariVan.Toolbar.Foundation.UI.Windows;
using JetBrains.Annotations;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs
{
	public interface IWindowFactory
	{
		[NotNull] IWindow CreateDialogWindow(IDialogViewModel viewModel);
		[NotNull] IWindow CreateSplashScreenWindow(INotifyPropertyChanged viewModel, SplashScreenType splashScreenType);
	}
}
