/*
 * Base for menu element descriptors, derivable only inside this assembly because its constructor
 * is internal. Only Icon raises PropertyChanged, and only when the new value differs under
 * object.Equals. Key, Title and Order are plain auto-properties, so changes to them after binding
 * are not reported.
 */
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using System.ComponentModel;

namespace GarlaTro.UI.Contracts.Modularity.Controllers.Menu
{
    public abstract class MenuElementDescriptor : INotifyPropertyChanged
    {
        private object _icon;

        internal MenuElementDescriptor() { }

        public UiKey Key
        {
            get; set;
        }

        public string Title
        {
            get; set;
        }

        public object Icon
        {
            get { return _icon; }
            set
            {
                if (object.Equals(_icon, value))
                {
                    return;
                }

                _icon = value;
                OnPropertyChanged(nameof(Icon));
            }
        }
        public int Order
        {
            get; set;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
