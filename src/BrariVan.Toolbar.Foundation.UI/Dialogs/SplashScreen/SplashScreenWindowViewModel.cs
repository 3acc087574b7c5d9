/*
 * Drives the splash window: it holds the content currently shown, a version and environment label,
 * and Close, Hide and Unhide commands that just raise events for the view to handle. The
 * constructor subscribes to the toolbar context's LocationSet so the label is rebuilt whenever the
 * location changes. Close undoes that subscription, closes the current content and raises
 * ClosePopup, and Dispose does nothing but call Close. StartSplashScreenWorkflow hands this same
 * instance to a new workflow object, which then drives the content.
 */
using System;
using System.Windows.Input;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.SplashScreen;
using Microsoft.Xaml.Behaviors.Core;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen
{
    /// <summary>
    /// The base class for the splash screen
    /// </summary>
    public class SplashScreenWindowViewModel : ViewModelBase, ISplashScreenWindowViewModel
    {
        private readonly IToolbarContext _toolbarContext;
        private readonly Func<IToolbarVersionProvider> _versionProviderFactory;
        private ISplashScreenContent _currentContent;
        private string _environmentInfo;

        /// <summary>
        /// Each event starts with an empty handler, so it can be raised directly even when nothing
        /// has subscribed.
        /// </summary>
        public event Action ClosePopup = () => { };
        public event Action HidePopup = () => { };
        public event Action UnhidePopup = () => { };
        public event Action OnBringToFront = () => { };

        /// <summary>
        /// Leaves the context and the version factory null, although the base Close and
        /// GetEnvironmentInfo both read them.
        /// </summary>
        protected SplashScreenWindowViewModel()
        {
        }

        public SplashScreenWindowViewModel(IToolbarContext toolbarContext, Func<IToolbarVersionProvider> versionProviderFactory)
        {
            _toolbarContext = toolbarContext;
            _versionProviderFactory = versionProviderFactory;
            // The label is computed once here and again on every LocationSet, never on demand.
            EnvironmentInfo = GetEnvironmentInfo();

            CloseCommand = new ActionCommand(Close);
            HideCommand = new ActionCommand(Hide);
            UnhideCommand = new ActionCommand(Unhide);

            // This handler keeps the view model referenced by the context until Close removes it.
            _toolbarContext.LocationSet += OnToolbarContextOnLocationSet;
        }

        private void OnToolbarContextOnLocationSet(Foundation.Configuration.Locations.ILocation location)
        {
            EnvironmentInfo = GetEnvironmentInfo();
        }

        public ISplashScreenContent CurrentContent
        {
            get { return _currentContent; }
            set
            {
                // Assigning the same content again raises no PropertyChanged, so bound views are
                // not refreshed for nothing.
                if(Equals(value, _currentContent)) return;
                _currentContent = value;
                OnPropertyChanged();
            }
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// Every call builds a new workflow, each wrapping this one view model.
        /// </summary>
        public ISplashScreenWorkflow StartSplashScreenWorkflow()
        {
            return new SplashScreenWorkflow(this);
        }

        /// <summary>
        /// The order is: unsubscribe from location changes first, then close the content if any is
        /// shown, and finally tell the view to close.
        /// </summary>
        public virtual void Close()
        {
            _toolbarContext.LocationSet -= OnToolbarContextOnLocationSet;
            if (CurrentContent != null)
            {
                CurrentContent.Close();
            }
            ClosePopup();
        }

        public virtual void Hide()
        {
            HidePopup();
        }

        public virtual void Unhide()
        {
            UnhidePopup();
        }

        public void BringToFront()
        {
            OnBringToFront();
        }

        public string EnvironmentInfo
        {
            get { return _environmentInfo; }
            private set
            {
                if (value == _environmentInfo) return;
                _environmentInfo = value;
                OnPropertyChanged();
            }
        }

        private ICommand _closeCommand;

        private ICommand _hideCommand;

        private ICommand _unhideCommand;

        public ICommand CloseCommand
        {
            get => _closeCommand;
            private set
            {
                if (Equals(value, _closeCommand)) return;
                _closeCommand = value;
                OnPropertyChanged();
            }
        }

        public ICommand HideCommand
        {
            get => _hideCommand;
            private set
            {
                if (Equals(value, _hideCommand)) return;
                _hideCommand = value;
                OnPropertyChanged();
            }
        }

        public ICommand UnhideCommand
        {
            get => _unhideCommand;
            private set
            {
                if (Equals(value, _unhideCommand)) return;
                _unhideCommand = value;
                OnPropertyChanged();
            }
        }

        private string _footer;

        public string Footer
        {
            get => _footer;
            set
            {
                if (value == _footer) return;
                _footer = value;
                OnPropertyChanged();
            }
        }

        private IWindowContext _windowContext;

        public IWindowContext WindowContext
        {
            get => _windowContext;
            set
            {
                if (Equals(value, _windowContext)) return;
                _windowContext = value;
                OnPropertyChanged();
            }
        }

        private string GetEnvironmentInfo()
        {
            // Non-production, non-null location named UAT with version 1.2.3 gives "v1.2.3 | UAT";
            // a null or production location gives "Version 1.2.3". The version factory is called
            // again on every rebuild.
            return _toolbarContext.Location != null && !_toolbarContext.Location.IsProduction
                ? "v" + _versionProviderFactory().Version + " | " + _toolbarContext.Location.Name
                : "Version " + _versionProviderFactory().Version;
        }
    }
}
