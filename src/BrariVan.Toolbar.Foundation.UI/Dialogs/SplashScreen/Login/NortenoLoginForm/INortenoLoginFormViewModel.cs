/*
 * Norteno variant of the login form. It adds an OTP flag, QR code login and an optional help
 * panel.
 */
using System.Windows.Input;
using JetBrains.Annotations;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.NortenoLoginForm {
  internal interface INortenoLoginFormViewModel : ILoginFormViewModel {
    bool IsNortenoOtp { get; set; }
    ICommand QrCodeLoginCommand { get; }

    bool NortenoHelpVisible { get; }
    ICommand ShowNortenoHelpCommand { get; }
    /// <summary>
    /// The help content may be null, as its CanBeNull annotation states.
    /// </summary>
    [CanBeNull]
    NortenoHelpScreen.INortenoHelpViewModel NortenoHelpContent { get; }
  }
}
