/*
 * Central contract for showing dialog view models as modal or modeless windows, plus splash
 * screens and the main window. The modal calls return a task holding a nullable bool, while
 * modeless Show returns a plain Task. Callers can list the active dialogs or subscribe to show and
 * update events, each given as a window paired with its view model.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.UI.Windows;
using JetBrains.Annotations;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs
{
	public interface IDialogService
	{
		Task<bool?> ShowMainDialog(IDialogViewModel viewModel,
			CancellationToken cancellationToken = default,
			WindowStartupLocation? windowStartupLocation = null);

		Task<bool?> ShowDialog(IDialogViewModel viewModel,
			IWindowContextReference windowContext = null,
			CancellationToken cancellationToken = default,
			WindowStartupLocation? windowStartupLocation = null);

		/// <summary>
		/// Its parameter order differs from ShowDialog: the startup location comes before the
		/// cancellation token.
		/// </summary>
		Task Show(IDialogViewModel viewModel,
			IWindowContextReference windowContext = null,
			WindowStartupLocation? windowStartupLocation = null,
			CancellationToken cancellationToken = default);

		IWindowContext ShowSplashScreen(IClosePopup viewModel, SplashScreenSettings settings);

		void ShowMainWindowInactive(IClosePopup viewModel, IMainWindow mainWindow);

		[NotNull]
		[ItemNotNull]
		IEnumerable<KeyValuePair<IWindow, IDialogViewModel>> GetActiveDialogs();

		[NotNull]
		IObservable<KeyValuePair<IWindow, IDialogViewModel>> GetDialogShowEvents();

		[NotNull]
		IObservable<KeyValuePair<IWindow, IDialogViewModel>> GetDialogUpdatedEvents();
	}
}
