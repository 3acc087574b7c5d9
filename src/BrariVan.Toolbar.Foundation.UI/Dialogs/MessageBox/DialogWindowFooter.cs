/*
 * Footer content control styled by the default style keyed to its own type.
 */
using System.Windows.Controls;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.MessageBox
{
    public class DialogWindowFooter : ContentControl
    {
        public DialogWindowFooter()
        {
            DefaultStyleKey = typeof(DialogWindowFooter);
        }
    }
}
