/*
 * Applies browser requests to the view's window. Derived view models call the protected Set,
 * Handle and On methods from whatever thread raised the request, and each method queues its window
 * change through OnUi onto UiScheduler, where a failure is logged rather than thrown. The
 * constructor subscribes to the location part's LocationChanged and removes that subscription when
 * the view controller closes, so window moves are passed on as the parameterless LocationChanged
 * event only while the view is open. Browser handle, panel state and session events are left
 * abstract for each browser kind.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Toolbar.WebBrowsers.Contracts;
using BrariVan.Toolbar.WebBrowsers.LightweightPopup.Helpers;
using BrariVan.Toolbar.WebBrowsers.LightweightPopup.UI;
using Common.Logging;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.WinAPI;
using GarlaTro.UI.Windows;

namespace BrariVan.Toolbar.WebBrowsers.LightweightPopup
{
    /// <summary>
    /// What every browser panel's view model does with the window that shows it: title, icon, size,
    /// window actions and flashing requested by the browser are applied to the view's window on the
    /// UI scheduler, and moves of the window are reported through LocationChanged.
    /// </summary>
    internal abstract class BaseBrowserViewModel : IBrowserPanelViewModel
    {
        private static readonly ILog Log = LogManager.GetLogger<BaseBrowserViewModel>();
        /// <summary>
        /// Kept in a field so the Closed handler detaches from the same part the constructor
        /// subscribed to.
        /// </summary>
        private readonly ILocationComponentPart _location;

        protected BaseBrowserViewModel(IViewController viewController, IUiRepository uiRepository, TaskScheduler uiScheduler)
        {
            ViewController = viewController;
            UiRepository = uiRepository;
            UiScheduler = uiScheduler;
            _location = viewController.GetController<ILocationComponentPart>();
            _location.LocationChanged += OnWindowLocationChanged;
            // Without this unsubscription the location part would keep a reference to this view
            // model, and keep raising LocationChanged on it, after the view has closed.
            viewController.Closed += (sender, args) => _location.LocationChanged -= OnWindowLocationChanged;
        }

        protected IViewController ViewController { get; }

        protected IUiRepository UiRepository { get; }

        protected TaskScheduler UiScheduler { get; }

        /// <summary>
        /// Looked up on every use rather than cached, so it is whatever IWindow controller the view
        /// controller returns at that moment.
        /// </summary>
        protected IWindow Window => ViewController.GetController<IWindow>();

        protected abstract string BrowserName { get; }

        public abstract bool ShowLoadingPlaceHolder { get; }

        public abstract Task<IntPtr> BrowserHandle { get; }

        public abstract event Action ViewClosed;

        public abstract event Action<IntPtr> BrowserHandleChangedReplay;

        public abstract event Action<Action> SessionExpired;

        public abstract event Action SessionRenewing;

        public abstract event Action<LoadStatusInfo, ClientReactionStrategies> LoadStatusUpdated;

        public event Action LocationChanged;

        public abstract void OnBrowserPanelLoaded();

        public abstract Task<BrowserPanelState> GetStateAsync();

        public abstract Task SetStateAsync(BrowserPanelState state);

        protected void SetTitle(string title)
        {
            // Returns at once; the title is assigned later, on UiScheduler.
            OnUi(() => ViewController.Title = title);
        }

        protected void SetIcon(byte[] icon)
        {
            // The image is built from the bytes inside the queued action, so that work also runs
            // on the UI scheduler.
            OnUi(() => ViewController.GetController<IIconComponentPart>().Icon = ImageHelper.LoadImageOrDefault(icon));
        }

        protected void HandleResizeRequested(Size size)
        {
            OnUi(() =>
            {
                var sizeController = ViewController.GetController<ISizeComponentController>();
                sizeController.Width = size.Width;
                sizeController.Height = size.Height;
            });
        }

        protected void HandleBrowserWindowActionRequested(WebBrowserWindowAction action)
        {
            // Logged before the action is queued, so the request appears in the log even if
            // applying it fails.
            Log.InfoFormat("{0} window action {1}", BrowserName, action);
            OnUi(() =>
            {
                switch (action)
                {
                    // Both activate actions restore the window first, so a minimized window comes
                    // back before it is activated. An action not listed here matches no case and
                    // does nothing.
                    case WebBrowserWindowAction.Activate:
                    case WebBrowserWindowAction.ActivateContainer:
                        Window.Restore();
                        ViewController.Activate();
                        break;
                    case WebBrowserWindowAction.ShowInactive:
                        ViewController.ShowInactive();
                        break;
                    case WebBrowserWindowAction.Minimize:
                        Window.WindowState = WindowState.Minimized;
                        break;
                    case WebBrowserWindowAction.Maximize:
                        Window.WindowState = WindowState.Maximized;
                        break;
                    case WebBrowserWindowAction.CloseApp:
                        ViewController.Close();
                        break;
                }
            });
        }

        protected void OnWindowFlashingChangeRequested(WebBrowserWindowFlashingDescriptorDto descriptor)
        {
            // The DTO fields are turned into FlashWindowOptions and uint by plain casts, with no
            // range check.
            OnUi(() => ViewController.GetController<IVisualEffectsComponentController>().FlashingDescriptor =
                new FlashingDescriptor((FlashWindowOptions)descriptor.Options, (uint)descriptor.Count, (uint)descriptor.PeriodMs));
        }

        protected void OnBadgeChangeRequested(BrowserBadgeDto badge)
        {
            // Only logs; the badge is never applied to the window.
            Log.WarnFormat("{0}: badges are not supported outside of Magneto tabs", BrowserName);
        }

        private void OnWindowLocationChanged(object sender, EventArgs e)
        {
            // Forwards the move without sender or arguments. The null check covers the case where
            // nothing is subscribed.
            LocationChanged?.Invoke();
        }

        private void OnUi(Action action)
        {
            // The action runs as a task on UiScheduler. The continuation runs only when the action
            // threw, and it logs t.Exception (an AggregateException). Callers get no task back, so
            // they cannot wait for the outcome.
            Task.Factory.StartNew(action, System.Threading.CancellationToken.None, TaskCreationOptions.None, UiScheduler)
                .ContinueWith(t => Log.Error($"{BrowserName}: applying a browser request to the window failed", t.Exception), TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
