using System.Windows.Controls;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.RestartApps
{
    public partial class RestartAppsView : UserControl { public RestartAppsView() { InitializeComponent(); } }
}
