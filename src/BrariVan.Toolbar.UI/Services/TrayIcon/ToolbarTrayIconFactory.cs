/*
 * Builds the single tray icon, its controller and its WPF context menu on the main thread, and
 * hands the same task to every caller. The controller comes from ITrayIconControllerFactory and is
 * given a ToolbarTrayIcon that wraps the new TaskbarIcon. Its ContextMenuItems are then turned
 * into MenuItem and Separator controls in the same order. Each menu item takes its view model as
 * DataContext, binds its visibility to it and runs the view model's command through a click
 * behavior.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using BrariVan.Toolbar.Foundation.UI.Threading;
using BrariVan.Toolbar.UI.Behaviors;
using BrariVan.Toolbar.UI.Screens.MainWindow.Settings;
using Hardcodet.Wpf.TaskbarNotification;

namespace BrariVan.Toolbar.UI.Services.TrayIcon;

internal class ToolbarTrayIconFactory : IToolbarTrayIconFactory
{
    private readonly ITrayIconControllerFactory _trayIconViewModelFactory;
    private readonly IMainThreadScheduler _mainThreadScheduler;
    /// <summary>
    /// A Lazy holding a task means Create runs at most once, and later GetOrCreate calls, including
    /// concurrent ones, receive the same task.
    /// </summary>
    private readonly Lazy<Task<ITrayIconController>> _trayIconController;

    public ToolbarTrayIconFactory(ITrayIconControllerFactory trayIconViewModelFactory, IMainThreadScheduler mainThreadScheduler)
    {
        _trayIconViewModelFactory = trayIconViewModelFactory;
        _mainThreadScheduler = mainThreadScheduler;
        _trayIconController = new Lazy<Task<ITrayIconController>>(Create);
    }

    public Task<ITrayIconController> GetOrCreate()
    {
        return _trayIconController.Value;
    }

    private Task<ITrayIconController> Create()
    {
        return _mainThreadScheduler.InvokeAsync<ITrayIconController>(() =>
        {
            var contextMenu = new ContextMenu();
            // The icon image is loaded through a pack URI, so it must be a resource of the
            // assembly named in that URI.
            var icon = new TaskbarIcon
            {
                IconSource = new BitmapImage(new Uri("pack://application:,,,/BrariVan;component/Themes/LanriTia.ico")),
                ContextMenu = contextMenu,
            };
            var trayIconController = _trayIconViewModelFactory.Create(new ToolbarTrayIcon(icon, _mainThreadScheduler));

            foreach (IMenuItemViewModel menuItem in trayIconController.ContextMenuItems)
            {
                // Only cog menu items and SeparatorViewModel produce controls; any other item kind
                // is skipped without error.
                if (menuItem is ICogMenuItemViewModel cogMenuItemViewModel)
                {
                    // TryFindResource yields null when the style is missing, which leaves the
                    // default menu item style.
                    var style = (Style)Application.Current.TryFindResource("TrayItemHoverStyle");
                    var menuItemViewModel = cogMenuItemViewModel;
                    var menuitem = new MenuItem
                    {
                        DataContext = menuItemViewModel,
                        FontWeight = menuItemViewModel.Bold ? FontWeights.Bold : FontWeights.Normal,
                        Style = style,
                    };
                    // The binding has no explicit source, so it reads IsVisible from the view
                    // model in DataContext; false collapses the item.
                    menuitem.SetBinding(
                        UIElement.VisibilityProperty,
                        new Binding("IsVisible")
                        {
                            Converter = new BooleanToVisibilityConverter(),
                        });

                    var itemClickBehavior = new SelectCommandFromListBehavior
                    {
                        Command = menuItemViewModel.Command,
                    };
                    Microsoft.Xaml.Behaviors.Interaction.GetBehaviors(
                        menuitem).Add(itemClickBehavior);
                    itemClickBehavior.Attach(menuitem);

                    contextMenu.Items.Add(menuitem);
                }

                if (menuItem is SeparatorViewModel)
                {
                    contextMenu.Items.Add(new Separator());
                }
            }

            // Everything is built synchronously inside the callback, so an already completed task
            // carries the controller back.
            return Task.FromResult(trayIconController);
        })!;
    }
}
