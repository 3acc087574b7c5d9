/*
 * A view model for one layout entry in the layouts panel. It holds the title, the current flag,
 * visibility and view-count text, and exposes a context menu and a switch command. The constructor
 * builds every menu command through BuildContextMenu. Each action is passed through the factory's
 * WrapActionWithAnalyticReport together with a FeatureUsageEvent builder tagged with this item's
 * Id. Which menu items are visible depends on the current flag: the IsCurrent setter re-runs
 * UpdateCommandsVisibility, and UpdateViewsCount toggles Share. Every setter raises a change
 * notification only when the value actually differs.
 */
using System;
using System.Windows.Input;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.UI.Common;
using BrariVan.Toolbar.Foundation.UI.Framework;
using BrariVan.Toolbar.Foundation.UI.Framework.ContextMenu;
using BrariVan.Toolbar.Foundation.UI.Services.Analytic;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.Layouts
{
    internal class LayoutItemViewModel : NotifyPropertyChanged, ILayoutItemViewModel, IVisibleItem, IHasContextMenu
    {
        /// <summary>
        /// Save and Reload, visible only while this layout is the current one.
        /// </summary>
        private readonly IContextMenuItem[] _onlyCurrentLayoutItems;
        /// <summary>
        /// Open, the separator and Delete, hidden while this layout is the current one.
        /// </summary>
        private readonly IContextMenuItem[] _disabledForCurrentLayoutItems;
        /// <summary>
        /// Kept as a field so UpdateViewsCount can toggle Share's visibility on every later count
        /// update, not just at construction.
        /// </summary>
        private readonly ContextMenuCommand _shareLayoutCommand;
        private readonly IActionWithAnalyticFactory _actionWithAnalyticFactory;

        private string _title;
        private int _viewsCountRunning;
        private int _viewsCountTotal;
        private string _viewsCountTextRunning;
        private string _viewsCountTextTotal;
        private bool _isCurrent;
        private bool _isVisible = true;


        public LayoutItemViewModel(ILayoutActionsController layoutActionsController, IActionWithAnalyticFactory actionWithAnalyticFactory, 
            Action beforeSwitchEventHandler, UiKey id, string title, 
            bool isCurrent, int viewsCountRunning, int viewsCountTotal)
        {
            // Must be assigned before BuildContextMenu runs, because CreateContextMenuCommand
            // reads it for every command it creates.
            _actionWithAnalyticFactory = actionWithAnalyticFactory;
            
            Id = id;
            _title = title;
            // Set before BuildContextMenu, whose final UpdateCommandsVisibility(IsCurrent) reads
            // it to choose the initial menu visibility.
            _isCurrent = isCurrent;
            _isVisible = true;
            
            ICommand switchLayoutCommand;
            ContextMenuRoot contextMenu;
            // The out arguments alias the readonly fields directly, so they are already assigned
            // when BuildContextMenu's own UpdateCommandsVisibility call iterates them.
            // _shareLayoutCommand must exist before UpdateViewsCount below sets its Visible flag.
            BuildContextMenu(layoutActionsController, beforeSwitchEventHandler, out contextMenu, out switchLayoutCommand, 
                out _shareLayoutCommand, out _onlyCurrentLayoutItems, out _disabledForCurrentLayoutItems);
            
            ContextMenu = contextMenu;
            SwitchLayoutCommand = switchLayoutCommand;

            UpdateViewsCount(viewsCountRunning, viewsCountTotal);
        }

        private void BuildContextMenu(ILayoutActionsController layoutActionsController, Action beforeSwitchEventHandler,
            out ContextMenuRoot contextMenu, out ICommand openLayoutCommand, out ContextMenuCommand shareLayoutContextMenuCommand,
            out IContextMenuItem[] onlyCurrentLayoutItems, out IContextMenuItem[] disabledForCurrentLayoutItems
            )
        {
            var shareLayoutCommand = CreateContextMenuCommand(() => layoutActionsController.ShareLayout(Id), "Share");
            shareLayoutContextMenuCommand = new ContextMenuCommand("Share", "Share", shareLayoutCommand);
            
            // Open first runs the optional beforeSwitchEventHandler, skipped if null, and then
            // switches to this Id. The same command is exposed as SwitchLayoutCommand.
            openLayoutCommand = CreateContextMenuCommand(() =>
            {
                beforeSwitchEventHandler?.Invoke();
                layoutActionsController.SwitchLayout(Id);
            }, "Open");
            var openLayoutContextMenuCommand = new ContextMenuCommand("Open", "Open Layout", openLayoutCommand)
            {
                Icon = ContextMenuItem.EnterIcon
            };

            // Reload and Save, unlike the other commands, take no Id; they are listed in
            // onlyCurrentLayoutItems below.
            var reloadLayoutCommand = CreateContextMenuCommand(layoutActionsController.ReloadLayout, "Reload");
            var reloadLayoutContextMenuCommand = new ContextMenuCommand("Reload", "Reload Layout", reloadLayoutCommand)
            {
                Icon = ContextMenuItem.EnterIcon
            };

            var saveLayoutCommand = CreateContextMenuCommand(layoutActionsController.SaveCurrentLayout, "Save");
            var saveLayoutContextMenuCommand = new ContextMenuCommand("Save", "Save", saveLayoutCommand);

            var saveLayoutAsCommand = CreateContextMenuCommand(() => layoutActionsController.SaveLayoutAs(Id), "Save As");
            var saveLayoutAsContextMenuCommand = new ContextMenuCommand("SaveAs", "Save as", saveLayoutAsCommand);

            var renameCommand = CreateContextMenuCommand(() => layoutActionsController.RenameLayout(Id), "Rename");
            var renameContextMenuCommand = new ContextMenuCommand("Rename", "Rename", renameCommand);

            var deleteCommand = CreateContextMenuCommand(() => layoutActionsController.DeleteLayout(Id), "Delete");
            var deleteContextMenuCommand = new ContextMenuCommand("Delete", "Delete", deleteCommand)
            {
                Icon = ContextMenuItem.DeleteIcon
            };
            
            // The separator sits in disabledForCurrentLayoutItems with Delete, so it disappears
            // together with Delete instead of being left dangling at the bottom of the menu.
            var contextMenuSeparator = new ContextMenuSeparator(null, true);

            // The array order is the on-screen menu order, with Delete kept last below the
            // separator.
            contextMenu = new ContextMenuRoot(openLayoutContextMenuCommand, reloadLayoutContextMenuCommand,
                saveLayoutContextMenuCommand, saveLayoutAsContextMenuCommand, renameContextMenuCommand, 
                shareLayoutContextMenuCommand,
                contextMenuSeparator, deleteContextMenuCommand
                );

            onlyCurrentLayoutItems = new IContextMenuItem[] {saveLayoutContextMenuCommand, reloadLayoutContextMenuCommand};
            disabledForCurrentLayoutItems = new IContextMenuItem[] {openLayoutContextMenuCommand, contextMenuSeparator, deleteContextMenuCommand};

            UpdateCommandsVisibility(IsCurrent);
        }

        /// <summary>
        /// Example: running 0 and total 3 give "0 open", "3 " plus the word Pluralize picks from
        /// "view"/"views", and Share hidden. Running 2 gives "2 open" with Share shown.
        /// </summary>
        public void UpdateViewsCount(int viewsCountRunning, int viewsCountTotal)
        {
            _viewsCountRunning = viewsCountRunning;
            _viewsCountTotal = viewsCountTotal;

            ViewsCountTextRunning = string.Format("{0} open", _viewsCountRunning);
            ViewsCountTextTotal = string.Format("{0} {1}",
                viewsCountTotal, StringHelper.Pluralize(viewsCountTotal, "view", "views"));
            
            // Share appears only while at least one view is running; zero or negative counts hide
            // it.
            _shareLayoutCommand.Visible = viewsCountRunning > 0;
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (value == _isVisible) return;
                _isVisible = value;
                OnPropertyChanged(nameof(IsVisible));
            }
        }

        public UiKey Id { get; }

        public string Title
        {
            get { return _title; }
            set
            {
                if (value == _title) return;
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        public bool IsCurrent
        {
            get { return _isCurrent; }
            set
            {
                if (value == _isCurrent) return;
                _isCurrent = value;
                // Visibility is applied before the notification, so listeners reacting to
                // IsCurrent already see the updated menu.
                UpdateCommandsVisibility(_isCurrent);
                OnPropertyChanged(nameof(IsCurrent));
            }
        }

        /// <summary>
        /// Example: isCurrentLayout true shows Save and Reload and hides Open, the separator and
        /// Delete; false does the reverse. Save as, Rename and Share are untouched here.
        /// </summary>
        private void UpdateCommandsVisibility(bool isCurrentLayout)
        {
            foreach (var item in _onlyCurrentLayoutItems)
            {
                item.Visible = isCurrentLayout;
                (item as IContextMenuCommand)?.Command?.CanExecute(isCurrentLayout);
            }
            
            foreach (var item in _disabledForCurrentLayoutItems)
            {
                item.Visible = !isCurrentLayout;
                (item as IContextMenuCommand)?.Command?.CanExecute(!isCurrentLayout);
            }
        }

        /// <summary>
        /// The event factory is a lambda, so the FeatureUsageEvent, with category Layouts, the
        /// given action name, object "Layout" and context Id.ToString(), is built by the wrapper
        /// rather than at menu construction.
        /// </summary>
        private DelegateCommand CreateContextMenuCommand(Action action, string analyticsActionName)
        {
            return new DelegateCommand(
                _actionWithAnalyticFactory.WrapActionWithAnalyticReport(
                    action, () => FeatureUsageEvent.Create(FeatureCategories.Layouts, analyticsActionName, "Layout", Id.ToString()), AnalyticType.Private));
        }

        public string ViewsCountTextRunning
        {
            get { return _viewsCountTextRunning; }
            set
            {
                if (value == _viewsCountTextRunning) return;
                _viewsCountTextRunning = value;
                OnPropertyChanged(nameof(ViewsCountTextRunning));
            }
        }

        public string ViewsCountTextTotal
        {
            get { return _viewsCountTextTotal; }
            set
            {
                if (value == _viewsCountTextTotal) return;
                _viewsCountTextTotal = value;
                OnPropertyChanged(nameof(ViewsCountTextTotal));
            }
        }

        /// <summary>
        /// ContextMenu and SwitchLayoutCommand are assigned once in the constructor and never
        /// replaced.
        /// </summary>
        public IContextMenuRoot ContextMenu { get; }
        public ICommand SwitchLayoutCommand { get; }
    }
}
