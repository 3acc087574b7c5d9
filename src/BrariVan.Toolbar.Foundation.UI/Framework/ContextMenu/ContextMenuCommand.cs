/*
 * Base for clickable context menu entries: a fixed title and ICommand plus a notifying tooltip,
 * icon and enabled flag, each setter raising a change only on a new value. Children given to the
 * constructor are attached through the base item, and AddSeparator appends a separator child the
 * same way.
 */
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;

namespace BrariVan.Toolbar.Foundation.UI.Framework.ContextMenu
{
    public class ContextMenuCommand : ContextMenuItem, IContextMenuCommand
    {
        private bool _enabled;
        private string _toolTip;
        private DrawingImage _icon;

        public ContextMenuCommand(string id, string title, ICommand command = null, bool enabled = true, IEnumerable<IContextMenuItem> children = null) : base(id, children: children)
        {
            Title = title;
            Command = command;
            // Assigned to the field rather than the property, so construction raises no change
            // notification.
            _enabled = enabled;
        }

        public string Title { get; }
        public string ToolTip
        {
            get { return _toolTip; }
            set
            {
                if (value == _toolTip) return;
                _toolTip = value;
                OnPropertyChanged();
            }
        }

        public ICommand Command { get; }

        public DrawingImage Icon
        {
            get { return _icon; }
            set
            {
                // The static Equals handles a null current or new icon without throwing.
                if (Equals(value, _icon)) return;
                _icon = value;
                OnPropertyChanged();
            }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                if (value == _enabled) return;
                _enabled = value;
                OnPropertyChanged();
            }
        }

        public void AddSeparator(string id = null, bool visible = true)
        {
            AddChild(new ContextMenuSeparator(id, visible));
        }
    }
}
