/*
 * Lets the user pick one of the login types the provider marks visible for the required
 * authentication, and reports the pick through ResultingTask. SetLoginTypeCommand completes the
 * task with the chosen type, GoBackCommand completes it with the previous type, and Close cancels
 * it. Each instance owns a single task, so it serves one selection only.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.ViewModels;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.LoginSelection;

[ManualRegistration]
internal class LoginSelectionViewModel : ViewModelBase, ILoginSelectionViewModel
{
    private static readonly ILog Log = LogManager.GetLogger<LoginSelectionViewModel>();

    private LoginType? _prevLoginType;
    private LoginType[] _loginTypes;
    private ICommand _goBackCommand;
    private ICommand _setLoginTypeCommand;
    private readonly TaskCompletionSource<LoginType> _resultingTask = new();

    public LoginSelectionViewModel(RequiredAuthentication requiredAuthentication, IRequiredAuthenticationProvider requiredAuthenticationProvider, LoginType? prevLoginType = null)
    {
        _prevLoginType = prevLoginType;
        // GoBackCommand exists only when a previous login type is given; otherwise the view gets
        // null.
        if (_prevLoginType != null)
        {
            GoBackCommand = new ActionCommand(GoBack);
        }

        SetLoginTypeCommand = new ActionCommand<LoginType>(SetLoginType);
        
        LoginTypes = requiredAuthenticationProvider.GetVisibleMatchingLoginTypes(requiredAuthentication);
    }
    
    /// <summary>
    /// Completes the task with the previous login type. The fallback to the first listed type would
    /// throw if LoginTypes were empty.
    /// </summary>
    private void GoBack()
    {
        // action unexpected, if go back button is shown.
        SetLoginType(_prevLoginType ?? LoginTypes.First());
    }
    
    public void Close()
    {
        Log.Info("User closed window");
        _resultingTask.TrySetCanceled();
    }
    
    public LoginType[] LoginTypes
    {
        get { return _loginTypes; }
        private set
        {
            if (Equals(value, _loginTypes))
            {
                return;
            }
            _loginTypes = value;
            OnPropertyChanged("LoginTypes");
        }
    }

    public ICommand GoBackCommand
    {
        get { return _goBackCommand; }
        private set
        {
            if (Equals(value, _goBackCommand))
            {
                return;
            }
            _goBackCommand = value;
            OnPropertyChanged("GoBackCommand");
        }
    }
    
    public string UnauthorizedAccessProhibitedMessage => LoginFormConstantsAndReferences.UnauthorizedAccessWarningMessage;
    
    public ICommand SetLoginTypeCommand
    {
        get { return _setLoginTypeCommand; }
        private set
        {
            if (Equals(value, _setLoginTypeCommand))
            {
                return;
            }
            _setLoginTypeCommand = value;
            OnPropertyChanged("SetLoginTypeCommand");
        }
    }
    
    public Task<LoginType> ResultingTask
    {
        get { return _resultingTask.Task; }
    }
    
    /// <summary>
    /// TrySetResult makes the first choice, go-back or Close final; later calls only write the log
    /// line.
    /// </summary>
    private void SetLoginType(LoginType selectedLoginType)
    {
        Log.InfoFormat("User set login type to '{0}'", selectedLoginType);
        _resultingTask.TrySetResult(selectedLoginType);
    }
}
