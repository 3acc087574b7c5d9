/*
 * Keeps at most one splash-screen window open per service instance, and reuses it when it can.
 * Show either swaps new content into the open window, or closes that window and opens a new one
 * when different settings arrive. The ClosePopup event clears the open flag when the window goes
 * away. One reentrant lock guards all state, so the title overload can call Show, and Show can
 * call Close, while holding it. Once the toolbar starts shutting down, the window is closed and
 * later Show calls do nothing.
 */
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SingleInstance
{
    [ManualRegistration]
    public class SingleInstanceWindowService<T> : ISingleInstanceWindowService<T> where T : ISplashScreenContent
    {
        private readonly ISplashScreenService _splashScreenService;
        private readonly IToolbarContext _toolbarContext;                
        private ISplashScreenWindowViewModel _splashScreenWindowViewModel;
        private SplashScreenSettings _settings;
        private bool _isOpen = false;
        private readonly object _sync = new object();

        public SingleInstanceWindowService(ISplashScreenService splashScreenService, IToolbarContext toolbarContext)
        {
            _splashScreenService = splashScreenService;
            _toolbarContext = toolbarContext;
            _settings = CreateDefaultSettings();
            _toolbarContext.ToolbarShuttingDown += OnToolbarShuttingDown;
        }

        private void OnToolbarShuttingDown(RegisterAsyncOperation registerAsyncOperation)
        {
            Close();
        }

        public void Show(T content, string title)
        {
            lock (_sync)
            {
                SplashScreenSettings newSettings = null;
                // Only a different title yields new settings, and those force a reopen. The same
                // title passes null, so the open window is reused. For example, after opening with
                // title A, Show(x, A) swaps the content and Show(x, B) reopens the window.
                if (!string.Equals(_settings.Title, title))
                {
                    newSettings = CreateDefaultSettings();
                    newSettings.Title = title;
                }
                Show(content, newSettings);
            }
        }

        public void Show(T content, SplashScreenSettings settings = null)
        {
            lock (_sync)
            {
                if (_toolbarContext.IsShuttingDown)
                    return;

                if (_isOpen)
                {
                    // Reuse needs either no settings or the very same settings object. An equal
                    // but distinct object still reopens the window.
                    if (settings == null || ReferenceEquals(settings, _settings))
                    {
                        _splashScreenWindowViewModel.CurrentContent = content;
                        _splashScreenWindowViewModel.BringToFront();
                        return;
                    }

                    // The old window's handler is detached first, so its late close cannot clear
                    // the flag for the window opened below.
                    _splashScreenWindowViewModel.ClosePopup -= OnClosePopup;
                    Close();
                }
                // Stored so that a later call passing this same object is treated as unchanged.
                _settings = settings ?? _settings;
                _splashScreenWindowViewModel = _splashScreenService.ShowSplashScreen(content, _settings);
                _splashScreenWindowViewModel.ClosePopup += OnClosePopup;
                _splashScreenWindowViewModel.BringToFront();
                _isOpen = true;
            }
        }

        public void Close()
        {
            lock (_sync)
            {
                _splashScreenWindowViewModel?.Close();
            }
        }

        private SplashScreenSettings CreateDefaultSettings()
        {
            return new SplashScreenSettings()
            {
                NoOwner = true,
                SplashScreenType = SplashScreenType.DialogLike
            };
        }

        private void OnClosePopup()
        {
            lock (_sync)
            {
                _isOpen = false;
            }
        }
    }
}
