/*
 * Drives the Norteno screen, which has two modes: typing a one-time code (OTP) or QR. The mode
 * starts as OTP and SwitchNortenoTypeCommand changes it with the parameters "OTP" or "QR".
 * ContinueCommand acts only in OTP mode, where it sets IsBusy and asks NortenoStep to authenticate
 * with Otp until the task ends. GetStartingUrl supplies the server page to the web-based base
 * class.
 */
using Common.Logging;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Login.Core.Steps.Norteno;
using BrariVan.Toolbar.Login.UI.ViewModels.Common;
using System;
using System.Windows.Input;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;

namespace BrariVan.Toolbar.Login.UI.ViewModels.Norteno
{
    /// <summary>
    /// View model for the Norteno step.
    /// </summary>
    public class NortenoStepViewModel : WebBasedStepViewModelBase
    {
        private static readonly ILog Log = LogManager.GetLogger<NortenoStepViewModel>();

        private string _otp;
        private bool _isOtp;

        public IManageSecurityDeviceViewModel ManageSecurityDeviceViewModel { get; }

        public ICommand SwitchNortenoTypeCommand { get; }

        public ICommand ContinueCommand { get; }

        public bool IsOtp
        {
            get => _isOtp;

            // The setter is private, so the mode changes only through the constructor and
            // SwitchNortenoType.
            private set
            {
                if (value == _isOtp)
                {
                    return;
                }

                _isOtp = value;
                OnPropertyChanged();
            }
        }

        public string Otp
        {
            get => _otp;

            set
            {
                if (value == _otp)
                {
                    return;
                }

                _otp = value;
                OnPropertyChanged();
            }
        }


        public NortenoStepViewModel(
            NortenoStep step,
            IToolbarContext toolbarContext,
            IToolbarUIFeedbackService toolbarUIFeedbackService,
            ICommandLineArguments commandLineArguments,
            IManageSecurityDeviceViewModel manageSecurityDeviceViewModel)
            : base(step, toolbarContext, commandLineArguments, toolbarUIFeedbackService)
        {
            ManageSecurityDeviceViewModel = manageSecurityDeviceViewModel;
            SwitchNortenoTypeCommand = new ActionCommand<string>(SwitchNortenoType);
            ContinueCommand = new ActionCommand(Continue);
            // The field starts false, so this assignment raises PropertyChanged and bindings see
            // OTP as the initial mode.
            IsOtp = true;
        }

        public override Uri GetStartingUrl()
        {
            return new Uri(_toolbarContext.Location.ToolbarServerUri, "/tbws/api/cidp-login/norteno-cronto");
        }

        private void Continue()
        {
            // In QR mode Continue does nothing.
            if (IsOtp)
            {
                AuthenticateOtp();
            }
        }

        private void AuthenticateOtp()
        {
            // Step is cast to NortenoStep to reach AuthenticateOtp; IsBusy is cleared when that
            // task ends in any state.
            IsBusy = true;
            ((NortenoStep)Step).AuthenticateOtp(Otp).ContinueWith(_ => IsBusy = false);
        }

        private void SwitchNortenoType(string param)
        {
            // Only the exact, case-sensitive strings "OTP" and "QR" change the mode; any other
            // parameter, including null, leaves it as it is.
            if (param == "OTP")
            {
                IsOtp = true;
            }

            if (param == "QR")
            {
                IsOtp = false;
            }
        }
    }
}
