/*
 * A context menu command carrying separate edit and delete commands, each with a notifying
 * tooltip, alongside the launch command inherited as Command.
 */
using System.Windows.Input;

namespace BrariVan.Toolbar.Foundation.UI.Framework.ContextMenu
{
    public class ContextMenuEditableCommand : ContextMenuCommand, IContextMenuEditableCommand
    {
        private string _editCommandTooltip;
        private string _deleteCommandTooltip;

        public ICommand EditCommand { get; }
        public string EditCommandTooltip
        {
            get { return _editCommandTooltip; }
            set
            {
                // An unchanged value returns early so no notification fires.
                if (value == _editCommandTooltip) return;
                _editCommandTooltip = value;
                OnPropertyChanged();
            }
        }

        public ICommand DeleteCommand { get; }
        public string DeleteCommandTooltip
        {
            get { return _deleteCommandTooltip; }
            set
            {
                if (value == _deleteCommandTooltip) return;
                _deleteCommandTooltip = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The launch command becomes the base Command, so the item starts enabled with no
        /// children; the edit and delete commands cannot be replaced after construction.
        /// </summary>
        public ContextMenuEditableCommand(string id, string title, ICommand launchCommand, 
            ICommand editCommand, ICommand deleteCommand) : 
            base(id, title, launchCommand)
        {
            EditCommand = editCommand;
            DeleteCommand = deleteCommand;
        }
    }
}
