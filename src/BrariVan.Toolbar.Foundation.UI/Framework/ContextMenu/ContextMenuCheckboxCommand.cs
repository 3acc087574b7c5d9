/*
 * A context menu command with a checked state, set by the constructor through the property, that
 * raises a property change only when the state actually changes.
 */
using System.Windows.Input;

namespace BrariVan.Toolbar.Foundation.UI.Framework.ContextMenu
{
    public class ContextMenuCheckboxCommand : ContextMenuCommand, IContextMenuCheckboxCommand
    {
        private bool _checked;

        public ContextMenuCheckboxCommand(string id, string title, ICommand command, bool @checked = false) : 
            base(id, title, command)
        {
            Checked = @checked;
        }

        public bool Checked
        {
            get { return _checked; }
            set
            {
                // Returning early on an equal value avoids redundant notifications.
                if (value == _checked) return;
                _checked = value;
                OnPropertyChanged();
            }
        }
    }
}
