using System;
using System.ComponentModel;
using BrariVan.Common;

namespace GarlaTro.Magneto.UI.Menu.Models
{
    /// <summary>
    /// The model of one menu element held by a menu view part: a command, a sub menu or a
    /// separator, read from a menu component or from a menu element descriptor.
    /// </summary>
    internal interface IBaseMenuItemModel : INotifyPropertyChanged
    {
        event EventHandler<PropertyChangedEventArgs<string>> TitleChanged;

        event EventHandler Destroyed;

        bool IsDestroyed { get; }

        string Title { get; }

        object Icon { get; }

        object ToolTip { get; }

        IBaseMenuItemModel UpdateTitle(string title);

        IBaseMenuItemModel UpdateIcon(object icon);
    }
}
