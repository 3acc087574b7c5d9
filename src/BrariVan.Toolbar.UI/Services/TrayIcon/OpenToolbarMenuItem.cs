/*
 * Tray-menu item that opens the main window when clicked, hides itself while the session is being
 * invalidated and shows itself again after authentication. The constructor subscribes to two
 * context events and Dispose removes those same handlers, so the item has to be disposed for the
 * context to stop calling it.
 */
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Common;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.UI.Framework.MainWindow;
using BrariVan.Toolbar.UI.Screens.MainWindow.Settings;
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.UI.Services.TrayIcon
{
	internal class OpenToolbarMenuItem : BaseCogMenuItemViewModel, IDisposable
	{
		/// <summary>
		/// The factory is called on every click rather than once, so the main-window service is
		/// only obtained when the window is actually opened.
		/// </summary>
		private readonly Func<IMainWindowService> _mainWindowServiceFactory;
		private readonly IToolbarContext _context;

		public OpenToolbarMenuItem(Func<IMainWindowService> mainWindowServiceFactory, IToolbarContext context)
		{
			_mainWindowServiceFactory = mainWindowServiceFactory;
			_context = context;
			// The modifier keys passed to the command are ignored, so every click opens the window
			// the same way.
			_command = new AwaitableActionCommand<System.Windows.Input.ModifierKeys>((System.Windows.Input.ModifierKeys keys) => OpenToolbar());
			context.SessionInvalidating += ContextOnSessionInvalidating;
			context.Authenticated += ContextOnAuthenticated;

			IsVisible = true;
			Text = "Open LanriTia";
		}

		private readonly AwaitableActionCommand<System.Windows.Input.ModifierKeys> _command;
		public override IAsyncCommand<System.Windows.Input.ModifierKeys> Command
		{
			get { return _command; }
		}

		public override bool Bold
		{
			get { return true; }
		}

		private void ContextOnAuthenticated(ISession session)
		{
			IsVisible = true;
		}

		private void ContextOnSessionInvalidating(RegisterAsyncOperation registerAsyncOperation)
		{
			IsVisible = false;
		}

		private Task OpenToolbar()
		{
			return _mainWindowServiceFactory().ShowMainWindow(false);
		}

		public void Dispose()
		{
			_context.SessionInvalidating -= ContextOnSessionInvalidating;
			_context.Authenticated -= ContextOnAuthenticated;
		}
	}
}
