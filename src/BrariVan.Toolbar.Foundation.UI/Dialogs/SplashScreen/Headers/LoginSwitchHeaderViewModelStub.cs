/*
 * Fixed header values for binding a view without login state. The command is null and the icon is
 * 1024 zero bytes.
 */
using System.Windows.Input;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Headers
{
    class LoginSwitchHeaderViewModelStub : ILoginSwitchHeaderViewModel
    {
        public ICommand OtherLoginTypesCommand => null;

        public byte[] AppIconData => new byte[1024];

        public string MainText => "Flask Web ADK";

        public string SecondaryText => "Secondary Login with Password";
    }
}
