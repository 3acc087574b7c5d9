/*
 * Implements the insufficient-permission screen interface with no behaviour: Initialize and
 * Dispose do nothing, the command is settable, and AppKey returns a fixed sample key.
 */
namespace BrariVan.Toolbar.Foundation.UI.Workspaces
{
    //this is only for design time
    public class InsufficientPermissionScreenViewModelMock : IInsufficientPermissionScreenViewModel
    {
        public void Dispose()
        {
        }

        public System.Windows.Input.ICommand OpenContactsCommand { get; set; }
        public void Initialize(string appKey)
        {
        }

        public string AppKey { get; } = "Flask web adk";
    }
}
