/*
 * Declares an empty ContentControl subclass used as a menu host.
 */
namespace GarlaTro.Magneto.UI.Menu
{
using System.Windows;
using System.Windows.Controls;
using Views;

public class RemoteViewMenuHost : ContentControl
  {
    public RemoteViewMenuHost()
    {
    }
  }
}
