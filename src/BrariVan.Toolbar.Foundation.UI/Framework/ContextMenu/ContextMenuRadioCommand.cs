/*
 * A context menu command with a selected flag, set from the constructor through the property and
 * notifying only when the value changes.
 */
using System.Windows.Input;

namespace BrariVan.Toolbar.Foundation.UI.Framework.ContextMenu
{
    public class ContextMenuRadioCommand : ContextMenuCommand, IContextMenuRadioCommand
    {
        public ContextMenuRadioCommand(string id, string title, ICommand command, bool selected = false) : 
            base(id, title, command)
        {
            Selected = selected;
        }

        private bool _selected;
        public bool Selected
        {
            get { return _selected; }
            set
            {
                // Compares with the getter, which reads the same backing field.
                if (value == Selected) return;
                _selected = value;
                OnPropertyChanged();
            }
        }
    }
}
