using System.Linq;
using System.Windows.Input;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;

namespace BrariVan.Toolbar.Foundation.UI.Workspaces
{
    /// <summary>
    /// Shown in an area whose app already runs elsewhere; ActivateApp brings the running instance
    /// to the front.
    /// </summary>
    [ManualRegistration]
    internal class AppAlreadyRunningScreenViewModel : ViewModelBase, IAppAlreadyRunningScreenViewModel
    {
        private readonly IAppsCache _appsCache;
        private readonly IRunningApplicationRepository _runningApplicationRepository;
        private string _appKey;
        private string _appName;

        public AppAlreadyRunningScreenViewModel(IAppsCache appsCache, IRunningApplicationRepository runningApplicationRepository)
        {
            _appsCache = appsCache;
            _runningApplicationRepository = runningApplicationRepository;
            ActivateApp = new ActionCommand(Activate);
        }

        public ICommand ActivateApp { get; }

        public string AppName
        {
            get => _appName;
            private set
            {
                if (_appName == value)
                    return;
                _appName = value;
                OnPropertyChanged();
            }
        }

        public void Initialize(string appKey)
        {
            _appKey = appKey;
            AppName = _appsCache.GetAppOrNull(appKey)?.DisplayName ?? appKey;
        }

        private void Activate()
        {
            if (_appKey != null && _runningApplicationRepository.TryGetApplicationRunningState(_appKey, out var state))
                state.Instances.FirstOrDefault()?.BringToFront();
        }

        public void Dispose()
        {
        }
    }
}
