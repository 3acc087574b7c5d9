/*
 * An editable context menu command that also exposes its own selected flag, raising a property
 * change only when the flag changes.
 */
using System.Windows.Input;

namespace BrariVan.Toolbar.Foundation.UI.Framework.ContextMenu
{
    public class ContextMenuRadioEditableCommand : ContextMenuEditableCommand, IContextMenuRadioCommand
    {
        public ContextMenuRadioEditableCommand(string id, string title, ICommand command, ICommand editCommand, ICommand deleteCommand) : 
            base(id, title, command, editCommand, deleteCommand)
        {
        }

        /// <summary>
        /// Not set by the constructor, so every instance starts unselected until the property is
        /// assigned.
        /// </summary>
        private bool _selected;
        public bool Selected
        {
            get { return _selected; }
            set
            {
                if (value == Selected) return;
                _selected = value;
                OnPropertyChanged();
            }
        }
    }
}
