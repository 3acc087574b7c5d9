/*
 * Drives the login error dialog and hands the user's answer back as a task. ShowError fills the
 * title, message and support details, opens the dialog, and returns a task. That task completes
 * with the button clicked through ButtonClickCommand, or is cancelled by Close; both paths set
 * IsOpen back to false. Only one such task may be pending at a time. The other commands leave the
 * task alone: they open contacts, the log folder or a link, or copy the support details.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Model.ContactSupport;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.LoginError;

[ManualRegistration]
internal class LoginErrorViewModel : ViewModelBase, ILoginErrorViewModel
{
    private static readonly ILog Log = LogManager.GetLogger<LoginErrorViewModel>();

    private readonly Func<ISupportService> _supportInfoServiceFactory;
    private readonly IToolbarDirectoriesProvider _directoriesProvider;
    
    /// <summary>
    /// Created by ShowError, then completed by OnButtonClickCommand or cancelled by Close; it stays
    /// null until the first ShowError.
    /// </summary>
    private TaskCompletionSource<LoginErrorButtons> _taskCompletionSource;
    private ICommand _contactsCommand;
    private ICommand _openLogsCommand;
    private ICommand _buttonClickCommand;
    private ICommand _copyInfoForSupportCommand;
    private ICommand _mailtoCommand;
    private string _errorTitle;
    private string _errorMessage;
    private string _detailsForSupport;
    private LoginErrorButtons _buttons;
    private bool _isOpen;
    
    public LoginErrorViewModel(Func<ISupportService> supportInfoServiceFactory, IToolbarDirectoriesProvider directoriesProvider)
    {
        _supportInfoServiceFactory = supportInfoServiceFactory;
        _directoriesProvider = directoriesProvider;
        
        // All commands are created once here, and their setters are private, so bindings see these
        // same instances for the view model's lifetime.
        ButtonClickCommand = new ActionCommand<LoginErrorButtons>(OnButtonClickCommand);
        ContactsCommand = new ActionCommand(OnContactsCommand);
        OpenLogsCommand = new ActionCommand(OnOpenLogsCommand);
        CopyInfoForSupportCommand = new ActionCommand(OnCopyInfoForSupportCommand);
        MailtoCommand = new ActionCommand<string>(OnMailTo);
    }

    public bool IsOpen
    {
        get { return _isOpen; }
        private set
        {
            if (value == _isOpen)
            {
                return;
            }
            _isOpen = value;
            OnPropertyChanged("IsOpen");
        }
    }

    public void Close()
    {
        Log.Info("User closed window");
        // TrySetCanceled does nothing if a click already completed the task, so closing after a
        // click leaves that result in place.
        _taskCompletionSource.TrySetCanceled();
        IsOpen = false;
    }

    public Task<LoginErrorButtons> ShowError(string errorTitle, string errorMessage, string detailsForSupport, LoginErrorButtons loginErrorButtons)
    {
        // SanitizeLogOutput is applied only for logging; the displayed title and message keep
        // their original characters.
        Log.InfoFormat("Show web login error - {0}: {1}, {2}", SanitizeLogOutput(errorTitle), SanitizeLogOutput(errorMessage), loginErrorButtons);
        
        ErrorTitle = errorTitle;
        ErrorMessage = errorMessage;
        DetailsForSupport = detailsForSupport;
        IsOpen = true;
        
        Buttons = loginErrorButtons;
        
        // A new source is made only when none exists or the last one has finished; a call while a
        // task is pending throws. The fields above and IsOpen are already set by then, so a
        // rejected call still changes what the dialog shows.
        if (_taskCompletionSource == null || _taskCompletionSource.Task.IsCompleted)
        {
            _taskCompletionSource = new TaskCompletionSource<LoginErrorButtons>();
        }
        else
        {
            throw new InvalidOperationException("Previous ShowError() action is still in progress");
        }

        return _taskCompletionSource.Task;
    }

    public ICommand ContactsCommand
    {
        get { return _contactsCommand; }
        private set
        {
            if (Equals(value, _contactsCommand))
            {
                return;
            }
            _contactsCommand = value;
            OnPropertyChanged("ContactsCommand");
        }
    }

    public ICommand OpenLogsCommand
    {
        get { return _openLogsCommand; }
        private set
        {
            if (Equals(value, _openLogsCommand))
            {
                return;
            }
            _openLogsCommand = value;
            OnPropertyChanged("OpenLogsCommand");
        }
    }

    public ICommand ButtonClickCommand
    {
        get { return _buttonClickCommand; }
        private set
        {
            if (Equals(value, _buttonClickCommand))
            {
                return;
            }
            _buttonClickCommand = value;
            OnPropertyChanged("ButtonClickCommand");
        }
    }

    public ICommand CopyInfoForSupportCommand
    {
        get { return _copyInfoForSupportCommand; }
        private set
        {
            if (Equals(value, _copyInfoForSupportCommand))
            {
                return;
            }
            _copyInfoForSupportCommand = value;
            OnPropertyChanged("CopyInfoForSupportCommand");
        }
    }

    public ICommand MailtoCommand
    {
        get { return _mailtoCommand; }
        private set
        {
            if (Equals(value, _mailtoCommand))
            {
                return;
            }
            _mailtoCommand = value;
            OnPropertyChanged("MailtoCommand");
        }
    }

    public string ErrorTitle
    {
        get { return _errorTitle; }
        private set
        {
            if (value == _errorTitle)
            {
                return;
            }
            _errorTitle = value;
            OnPropertyChanged("ErrorTitle");
        }
    }

    public string ErrorMessage
    {
        get { return _errorMessage; }
        private set
        {
            if (value == _errorMessage)
            {
                return;
            }
            _errorMessage = value;
            OnPropertyChanged("ErrorMessage");
        }
    }

    public string DetailsForSupport
    {
        get { return _detailsForSupport; }
        private set
        {
            if (value == _detailsForSupport)
            {
                return;
            }
            _detailsForSupport = value;
            OnPropertyChanged("DetailsForSupport");
        }
    }

    public LoginErrorButtons Buttons
    {
        get { return _buttons; }
        private set
        {
            if (value == _buttons)
            {
                return;
            }
            _buttons = value;
            OnPropertyChanged("Buttons");
        }
    }

    /// <summary>
    /// Unlike the TrySetCanceled in Close, SetResult throws if the task is already complete. This
    /// therefore relies on the click arriving while the task from ShowError is still pending.
    /// </summary>
    private void OnButtonClickCommand(LoginErrorButtons button)
    {
        Log.InfoFormat("User clicked on {0} button", button);
        _taskCompletionSource.SetResult(button);
        IsOpen = false;
    }

    private void OnContactsCommand()
    {
        Log.Info("User clicked on Contacts button");
        
        // Each click takes a new support service from the factory, inside the delegate handed to
        // TaskHelper.RunOnThreadPool.
        TaskHelper.RunOnThreadPool(() => _supportInfoServiceFactory().OpenContactDetailsAsync());
    }

    private void OnOpenLogsCommand()
    {
        try
        {
            Log.Info("User clicked on Open logs button");
            // The log directory path goes straight to Process.Start. Any failure, such as a
            // missing folder, is logged and not rethrown.
            string logFolder = _directoriesProvider.ToolbarLogDirectory;
            Log.InfoFormat("Start '{0}'", logFolder);
            Process.Start(logFolder);
        }
        catch (Exception exception)
        {
            Log.Error("Cannot open log folder", exception);
        }
    }

    private void OnCopyInfoForSupportCommand()
    {
        try
        {
            Log.Info("User clicked on Copy Info for Support button");
            // Clipboard.SetText throws on a null string and can fail while another process holds
            // the clipboard; both cases end in the log entry below.
            Clipboard.SetText(DetailsForSupport);
        }
        catch (Exception exception)
        {
            Log.Error("Cannot copy info for support", exception);
        }
    }

    private static void OnMailTo(string url)
    {
        // The url is logged and started inside the scheduled delegate, so any failure from
        // Process.Start happens there rather than in this command.
        TaskHelper.ScheduleOnThreadPool(() =>
        {
            Log.InfoFormat("Opening url in default browser: {0}", url);
            Process.Start(url);
        });
    }

    /// <summary>
    /// Replaces each en dash with a hyphen, so "Login – failed" becomes "Login - failed".
    /// </summary>
    private static string SanitizeLogOutput(string input) => input.Replace('–', '-');
}
