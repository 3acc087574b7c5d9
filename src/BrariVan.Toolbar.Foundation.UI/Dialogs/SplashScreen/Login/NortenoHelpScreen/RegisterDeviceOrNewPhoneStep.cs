/*
 * Help step that offers three choices: go back, register a security device, or continue as a user
 * with a new phone. The first two commands are supplied by the caller. The third asks the factory
 * for a department-selection step, passes this step to it, along with the close handler, and
 * raises Navigated with the result so the host shows it.
 */
using BrariVan.Toolbar.Foundation.UI.Common;
using BrariVan.Common;
using System;
using System.Windows.Input;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.NortenoHelpScreen
{
    [ManualRegistration]
    internal class RegisterDeviceOrNewPhoneStep : NotifyPropertyChanged, IRegisterDeviceOrNewPhoneStep
    {
        public event Action<INortenoHelpStep> Navigated = step => { };

        public RegisterDeviceOrNewPhoneStep(ICommand goBackCommand, ICommand registerSecurityDeviceCommand, INortenoHelpFactory nortenoHelpFactory, ICloseRequestHandlerHolder closeRequestHandler)
        {
            GoBackCommand = goBackCommand;
            RegisterSecurityDeviceCommand = registerSecurityDeviceCommand;
            HaveANewPhoneCommand = new DelegateCommand(() =>
            {
                Navigated(nortenoHelpFactory.CreateSelectDepartmentStep(this, closeRequestHandler));
            });
        }
        public ICommand GoBackCommand { get; }
        public ICommand RegisterSecurityDeviceCommand { get; }
        public ICommand HaveANewPhoneCommand { get; }
    }
}
