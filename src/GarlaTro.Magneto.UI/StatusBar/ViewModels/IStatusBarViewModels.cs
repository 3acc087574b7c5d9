using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace GarlaTro.Magneto.UI.StatusBar.ViewModels
{
    /// <summary>
    /// Any node of the status bar view model tree; disposing it releases what it holds.
    /// </summary>
    internal interface IGenericStatusBarViewModel : IDisposable
    {
    }

    /// <summary>
    /// The status bar: its nodes, each with a left and a right group.
    /// </summary>
    internal interface IStatusBarViewModel : IDisposable
    {
        IEnumerable<IStatusBarNodeViewModel> Nodes { get; }
    }

    internal interface IStatusBarNodeViewModel : IGenericStatusBarViewModel
    {
        IGenericStatusBarViewModel Left { get; }

        IGenericStatusBarViewModel Right { get; }
    }

    internal interface IStatusBarLeafViewModel : IGenericStatusBarViewModel
    {
        ObservableCollection<IGenericStatusBarViewModel> Items { get; }
    }

    internal interface IStatusBarItemViewModel : IGenericStatusBarViewModel, INotifyPropertyChanged
    {
        bool IsVisible { get; }

        object Content { get; }

        object ContentTemplate { get; }
    }

    internal interface IStatusBarSeparatorViewModel : IGenericStatusBarViewModel
    {
    }
}
