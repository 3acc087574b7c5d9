using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.UI.Menu.ViewModels;
using GarlaTro.Magneto.UI.Menu.Views;
using GarlaTro.Magneto.UI.WhatsNew;
using GarlaTro.UI.Contracts.Layout;
using GarlaTro.UI.Contracts.Menuitem;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Modularity.Controllers.Badges;
using GarlaTro.UI.Contracts.Windows;
using GarlaTro.UI.Utility;
using GarlaTro.UI.WinAPI;

namespace GarlaTro.Magneto.UI.Windows
{
    /// <summary>
    /// The in-process Magneto window, plain: a header bar (group-moving grip, title with its
    /// postfix and in-place editing, the menu part's header content, badge, secondary login, the
    /// layout menu and the share, what's new and new application buttons) above the component's
    /// content and its adorner. InProcMagnetoWindowFactory creates it. The workspace menu it
    /// accepts is built into its layout menu on the window's dispatcher.
    /// </summary>
    internal sealed class MagnetoWindow : MagnetoWindowBase, IWorkspaceMenuAcceptor, ILayoutMenuItemsController
    {
        private readonly ILayoutMenuVm _layoutMenuVm;
        private readonly ICloseAllWindowsActionDetector _closeAllWindowsActionDetector;
        private readonly IShowWindowContentWhileDraggingStrategy _showWindowContentStrategy;
        private readonly IKeyboardService _keyboardService;
        private readonly TextBlock _title = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 0, 4, 0) };
        private readonly TextBox _titleEditor = new TextBox { Visibility = Visibility.Collapsed, MinWidth = 120 };
        private readonly ContentControl _headerContent = new ContentControl { Focusable = false };
        private readonly ContentControl _adorner = new ContentControl { Focusable = false };
        private readonly TextBlock _badge = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 0, 4, 0) };
        private readonly TextBlock _secondaryLogin = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 0, 4, 0) };
        private readonly Button _shareLayoutButton = new Button { Content = "Share", Visibility = Visibility.Collapsed };
        private readonly Button _whatsNewButton = new Button { Content = "What's New", Visibility = Visibility.Collapsed };
        private readonly Button _newApplicationsButton = new Button { Content = "+", Visibility = Visibility.Collapsed };
        private string _titlePostfix;
        private bool _isEditingTitle;
        private bool _isNavigationEnabled = true;
        private bool _isAppLaunchEnabled = true;
        private bool _isRibbonWindowLoaded = true;
        private SecondaryLoginStatusDto _secondaryLoginStatus;

        public MagnetoWindow(ILayoutMenuVm layoutMenuVm, IWindowsApi windowsApi, IIconExtractor iconExtractor,
                             ICloseAllWindowsActionDetector closeAllWindowsActionDetector,
                             IShowWindowContentWhileDraggingStrategy showWindowContentStrategy, bool enableGestures,
                             IKeyboardService keyboardService)
            : base(windowsApi)
        {
            _layoutMenuVm = layoutMenuVm;
            _closeAllWindowsActionDetector = closeAllWindowsActionDetector;
            _showWindowContentStrategy = showWindowContentStrategy;
            _keyboardService = keyboardService;
            AreGesturesEnabled = enableGestures;

            var grip = new TextBlock { Text = "\u2237", Margin = new Thickness(4, 0, 4, 0), VerticalAlignment = VerticalAlignment.Center, Cursor = Cursors.SizeAll };
            grip.MouseLeftButtonDown += (s, e) => MoveWindow(true);
            _title.MouseLeftButtonDown += OnTitleMouseLeftButtonDown;
            _titleEditor.KeyDown += OnTitleEditorKeyDown;
            _shareLayoutButton.Click += (s, e) => Execute(ShareLayoutCommand, null);
            _whatsNewButton.Click += (s, e) => Execute(OpenWhatsNewCommand, null);

            var layoutMenu = new System.Windows.Controls.Menu { DataContext = layoutMenuVm, VerticalAlignment = VerticalAlignment.Center };
            layoutMenu.SetBinding(VisibilityProperty, new Binding(nameof(ILayoutMenuVm.Visible)) { Converter = new BooleanToVisibilityConverter() });
            var layoutMenuItem = new MenuItem { Header = "Layouts", ItemContainerStyleSelector = new MagnetoMenuItemStyleSelector() };
            layoutMenuItem.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(ILayoutMenuVm.Menu)));
            layoutMenu.Items.Add(layoutMenuItem);

            var header = new DockPanel { LastChildFill = true, Background = System.Windows.Media.Brushes.Transparent };
            header.MouseLeftButtonDown += (s, e) => { if (e.OriginalSource == header) MoveWindow(UseTitleBarForGroupMoving); };
            foreach (var right in new UIElement[] { _newApplicationsButton, _whatsNewButton, _shareLayoutButton, layoutMenu, _secondaryLogin, _badge })
            {
                DockPanel.SetDock(right, Dock.Right);
                header.Children.Add(right);
            }
            DockPanel.SetDock(grip, Dock.Left);
            header.Children.Add(grip);
            var title = new StackPanel { Orientation = Orientation.Horizontal };
            title.Children.Add(_title);
            title.Children.Add(_titleEditor);
            title.Children.Add(_headerContent);
            header.Children.Add(title);

            var body = new Grid();
            body.Children.Add(ContentHost);
            body.Children.Add(_adorner);

            var root = new DockPanel();
            DockPanel.SetDock(header, Dock.Top);
            root.Children.Add(header);
            root.Children.Add(body);
            Content = root;
            UpdateTitle();
        }

        /// <summary>
        /// When set, dragging the header of a grouped window moves the whole group; otherwise only
        /// the grip does.
        /// </summary>
        public bool UseTitleBarForGroupMoving { get; set; }

        public override bool IsRemoteClient => false;

        public IEnumerable<IMagnetoMenuItemViewModel> LayoutMenuItems => _layoutMenuVm.Menu;

        public bool LayoutMenuVisible => _layoutMenuVm.Visible;

        public ILayoutMenuDto WorkspaceMenuState => _layoutMenuVm.WorkspaceMenuState;

        public void AcceptWorkspaceMenu(LayoutMenuDto layoutMenuDto)
        {
            Dispatcher.BeginInvoke(new Action(() => _layoutMenuVm.ProcessWorkspaceMenu(layoutMenuDto)));
        }

        public override bool ShouldApplyActivationStrategy => true;

        public override string TitlePostfix
        {
            get => _titlePostfix;
            set
            {
                _titlePostfix = value;
                UpdateTitle();
            }
        }

        public override object HeaderContent
        {
            get => _headerContent.Content;
            set => _headerContent.Content = value;
        }

        public override DataTemplate HeaderContentTemplate
        {
            get => _headerContent.ContentTemplate;
            set => _headerContent.ContentTemplate = value;
        }

        public override object AdornerContent
        {
            get => _adorner.Content;
            set => _adorner.Content = value;
        }

        public override bool IsEditingTitle
        {
            get => _isEditingTitle;
            set
            {
                _isEditingTitle = value;
                _title.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
                _titleEditor.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                if (value)
                {
                    _titleEditor.Text = Title;
                    _titleEditor.SelectAll();
                    _titleEditor.Focus();
                }
            }
        }

        public override ICommand ShareLayoutCommand
        {
            get => base.ShareLayoutCommand;
            set
            {
                base.ShareLayoutCommand = value;
                _shareLayoutButton.Visibility = value == null ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public override SecondaryLoginStatusDto SecondaryLoginStatus
        {
            get => _secondaryLoginStatus;
            set
            {
                _secondaryLoginStatus = value;
                _secondaryLogin.Text = value?.UserName;
            }
        }

        public override bool IsNavigationEnabled
        {
            get => _isNavigationEnabled;
            set
            {
                _isNavigationEnabled = value;
                UpdateButtons();
            }
        }

        public override bool IsAppLaunchEnabled
        {
            get => _isAppLaunchEnabled;
            set
            {
                _isAppLaunchEnabled = value;
                UpdateButtons();
            }
        }

        public override bool IsRibbonWindowLoaded
        {
            get => _isRibbonWindowLoaded;
            set
            {
                _isRibbonWindowLoaded = value;
                UpdateButtons();
            }
        }

        public override string NewApplicationsButtonTooltip
        {
            get => _newApplicationsButton.ToolTip as string;
            set => _newApplicationsButton.ToolTip = value;
        }

        public override UIElement NewApplicationsButton => _newApplicationsButton;

        public override UIElement WhatsNew => _whatsNewButton;

        public override void SetNewApplicationsCommand(ICommand command)
        {
            base.SetNewApplicationsCommand(command);
            _newApplicationsButton.Command = command;
            _newApplicationsButton.Visibility = command == null ? Visibility.Collapsed : Visibility.Visible;
            UpdateButtons();
        }

        public override void SetWhatsNewCommand(ICommand command)
        {
            base.SetWhatsNewCommand(command);
            _whatsNewButton.Visibility = command == null ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// The what's new button shows the count of unread items and is enabled as the view model is.
        /// </summary>
        public override void BindWhatsNewVm(WhatsNewViewModel whatsNewViewModel)
        {
            _whatsNewButton.DataContext = whatsNewViewModel;
            _whatsNewButton.SetBinding(ContentControl.ContentProperty, new Binding(nameof(WhatsNewViewModel.UnreadCount)) { StringFormat = "What's New ({0})" });
            _whatsNewButton.SetBinding(IsEnabledProperty, new Binding(nameof(WhatsNewViewModel.IsEnabled)));
        }

        protected override void OnBadgeChanged(ITabBadge badge)
        {
            _badge.Text = (badge as ICounterTabBadge)?.PresentedValue ?? (badge == null ? null : "\u2022");
            _badge.ToolTip = badge?.Tooltip;
        }

        protected override void OnTitleChanged()
        {
            UpdateTitle();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            _closeAllWindowsActionDetector.Register(this);
            HwndSource.FromHwnd(Handle)?.AddHook(WndProc);
            RaiseAttached();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Closing with Shift held forces the close past the tabs' own checks, as the close
            // command does.
            if (_keyboardService != null && _keyboardService.Modifiers == ModifierKeys.Shift)
            {
                CloseForced = true;
                CanBeClosed = true;
            }
            base.OnClosing(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            _closeAllWindowsActionDetector.UnRegister(this);
            base.OnClosed(e);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            handled |= _closeAllWindowsActionDetector.HandleWindowMessage(hwnd, msg, wParam, lParam);
            if (!handled)
            {
                _showWindowContentStrategy?.WndProc(hwnd, msg, wParam, lParam, ref handled);
            }
            return IntPtr.Zero;
        }

        private void MoveWindow(bool moveGroup)
        {
            IsGroupMoving = moveGroup && IsGrouped && IsGroupMovingEnabled;
            try
            {
                DragMove();
            }
            finally
            {
                IsGroupMoving = false;
            }
        }

        private void OnTitleMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                Execute(EditTitleCommand, null);
                e.Handled = true;
                return;
            }
            MoveWindow(UseTitleBarForGroupMoving);
        }

        private void OnTitleEditorKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Execute(TitleEditConfirmedCommand, _titleEditor.Text);
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                Execute(TitleEditCanceledCommand, null);
                e.Handled = true;
            }
        }

        private void UpdateTitle()
        {
            _title.Text = string.IsNullOrEmpty(_titlePostfix) ? Title : Title + " " + _titlePostfix;
        }

        private void UpdateButtons()
        {
            _whatsNewButton.IsEnabled = _isNavigationEnabled;
            _newApplicationsButton.IsEnabled = _isNavigationEnabled && _isAppLaunchEnabled && _isRibbonWindowLoaded;
        }

        private static void Execute(ICommand command, object parameter)
        {
            if (command != null && command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }
    }
}
