/*
 * Abstract node of a context menu tree: each item has an Id, a visible flag, a parent and an
 * observable child collection, and builds a path-like automation id from its ancestors. Parent and
 * AddChild call each other so that either way of attaching keeps both sides in step. Equality and
 * hashing rest on parent plus Id rather than on reference.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Media;
using BrariVan.Toolbar.Foundation.UI.Common;

namespace BrariVan.Toolbar.Foundation.UI.Framework.ContextMenu
{
    [DebuggerDisplay("ID = {AutomationId}, Visible = {Visible}")]
    public abstract class ContextMenuItem : NotifyPropertyChanged, IContextMenuItem
    {
        public const char AutomationIdSeparator = '>';

        private readonly MTObservableCollection<IContextMenuItem> _children;
        private IContextMenuItem _parent;
        private bool _visible;
        
        public static DrawingImage EnterIcon => (DrawingImage) Application.Current?.Resources["EnterIcon"];
        public static DrawingImage DeleteIcon => (DrawingImage) Application.Current?.Resources["DeleteIcon"];

        public IEnumerable<IContextMenuItem> Children => _children;

        public IContextMenuItem Parent
        {
            get => _parent;
            set
            {
                if (_parent == value) return;
                _parent = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(AutomationId));
                // Attaching to the new parent goes through AddChild, which sees that this item's
                // Parent already matches and appends it to the parent's children.
                _parent?.AddChild(this);
            }
        }

        public void ClearChildren()
        {
            _children.Clear();
        }

        /// <summary>
        /// Trace: root.AddChild(x) with x unparented sets x.Parent = root; that setter calls
        /// root.AddChild(x) again, which now finds x.Parent equal to root and adds x once, and both
        /// calls raise a Children change.
        /// </summary>
        public void AddChild(IContextMenuItem child)
        {
            if (Equals(child.Parent))
            {
                _children.Add(child);
            }
            else
            {
                child.Parent = this;
            }
            OnPropertyChanged(() => Children);
        }

        protected ContextMenuItem(string id, bool visible = true, IEnumerable<IContextMenuItem> children = null)
        {
            Id = id;
            _visible = visible;
            // Must exist before the loop, since attaching each child ends in adding it to this
            // collection.
            _children = new MTObservableCollection<IContextMenuItem>();
            if (children != null)
            {
                foreach (var child in children)
                {
                    AddChild(child);
                }
            }
        }

        public string Id { get; }

        /// <summary>
        /// For example, an item "open" under "file" under the root yields "_root&gt;file&gt;open";
        /// with no parent the result is just the Id.
        /// </summary>
        public string AutomationId => Parent?.AutomationId + (Parent == null ? string.Empty : AutomationIdSeparator.ToString()) + Id;

        public bool Visible
        {
            get { return _visible; }
            set
            {
                if (value == _visible) return;
                _visible = value;
                OnPropertyChanged();
            }
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ContextMenuItem);
        }

        protected bool Equals(ContextMenuItem other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            return Equals(Parent, other.Parent) && Equals(Id, other.Id);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return ((Parent != null ? Parent.GetHashCode() : 0)*397) ^ (Id != null ? Id.GetHashCode() : 0);
            }
        }
    }
}
