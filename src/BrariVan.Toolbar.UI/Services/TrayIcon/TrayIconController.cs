/*
 * Controls the tray icon on behalf of the rest of the toolbar. It builds the context menu items,
 * opens the main window on a double click, and queues toasts so they are shown one after another.
 * Menu items are built lazily on first access and disposed in Close, which also detaches the
 * double-click handler and closes the underlying icon. All toasts pass through a single task chain
 * guarded by a lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI;
using BrariVan.Toolbar.UI.Framework.MainWindow;
using BrariVan.Toolbar.UI.Screens.MainWindow.Settings;

namespace BrariVan.Toolbar.UI.Services.TrayIcon;

internal sealed class TrayIconController : ITrayIconController
{
    private readonly Func<IMainWindowService> _mainWindowServiceFactory;
    private readonly object _toastLock = new object();
    private readonly IToolbarTrayIcon _toolbarTrayIcon;
    private readonly Lazy<IMenuItemViewModel[]> _contextMenuItems;
    /// <summary>
    /// Starts completed so the first toast is not delayed.
    /// </summary>
    private Task<ToastResult> _lastToast = Task.FromResult(ToastResult.Closed);
    private readonly IApplication _application;

    public TrayIconController(Lazy<IShutdownService> shutdownServiceFactory,
                              Func<IMainWindowService> mainWindowServiceFactory,
                              ICogMenuItemProvider cogMenuItemProvider,
                              IToolbarTrayIcon toolbarTrayIcon,
                              IApplication application,
                              IToolbarContext context)
    {
        _mainWindowServiceFactory = mainWindowServiceFactory;
        _toolbarTrayIcon = toolbarTrayIcon;
        _application = application;
        // Sets the default tooltip without awaiting the returned task.
        _toolbarTrayIcon.SetToolTip("LanriTia");
        _toolbarTrayIcon.TrayMouseDoubleClick += ToolbarTrayIconOnTrayMouseDoubleClick;
        // The array is built once: provider items that pass IsAcceptableMenuItem come first, then
        // a separator, the open entry and the exit entry, always last and in that order.
        _contextMenuItems = new Lazy<IMenuItemViewModel[]>(
            () => cogMenuItemProvider.GetItems()
                                     .Where(IsAcceptableMenuItem)
                                     .Concat(new IMenuItemViewModel[]
                                     {
                                         new SeparatorViewModel(),
                                         new OpenToolbarMenuItem(mainWindowServiceFactory, context),
                                         new ShutdownToolbarMenuItem(shutdownServiceFactory),
                                     })
                                     .ToArray());
    }

    /// <summary>
    /// Drops the provider's own separators and the autostart entry.
    /// </summary>
    private bool IsAcceptableMenuItem(IMenuItemViewModel menuItemViewModel)
    {
        if (menuItemViewModel is SeparatorCogMenuItemViewModel)
        {
            return false;
        }

        if (menuItemViewModel is AutostartToolbarCogMenuItemViewModel)
        {
            return false;
        }
        return true;
    }

    private void ToolbarTrayIconOnTrayMouseDoubleClick()
    {
        _mainWindowServiceFactory().ShowMainWindow(false);
    }

    public Task SetToolTip(string toolTip)
    {
        return _toolbarTrayIcon.SetToolTip(toolTip);
    }

    public IEnumerable<IMenuItemViewModel> ContextMenuItems => _contextMenuItems.Value;

    public void Close()
    {
        // Reading Value here builds the items even if they were never shown, so that the
        // disposable ones can be disposed.
        foreach (IDisposable disposable in _contextMenuItems.Value.OfType<IDisposable>())
        {
            disposable.Dispose();
        }

        _toolbarTrayIcon.TrayMouseDoubleClick -= ToolbarTrayIconOnTrayMouseDoubleClick;
        _toolbarTrayIcon.Close();
    }

    public Task<ToastResult> Toast(string message)
    {
        return Toast("LanriTia", message);
    }

    public Task<ToastResult> Toast(string title, string message)
    {
        // The lock makes reading and replacing _lastToast one step. Each toast continues from the
        // previous unwrapped toast task on the application's task scheduler, so it starts only
        // after that toast's result is set, which keeps ToolbarTrayIcon's one-toast rule. An
        // earlier failed toast still lets the next one run, because ContinueWith runs on any
        // outcome.
        lock (_toastLock)
        {
            // We do not need to wait for the correct toast to show as we know that any prior toast that is stil
            // on the screen will disappear in a few seconds since we attempt to show this toast.
            _lastToast = _lastToast.ContinueWith(
                                       _ => _toolbarTrayIcon.Toast(title, message),
                                       _application.TaskScheduler)
                                   .Unwrap();
            // The returned task completes with this toast's own result, such as Clicked or Closed.
            return _lastToast;
        }
    }
}
