using System.Windows.Input;

namespace GarlaTro.Magneto.UI.Menu.Models
{
    /// <summary>
    /// A menu command; a new command gives a new model in its place.
    /// </summary>
    internal interface ICommandMenuItemModel : IBaseMenuItemModel
    {
        ICommand Command { get; }

        ICommandMenuItemModel UpdateCommand(ICommand command);
    }

    /// <summary>
    /// A sub menu holding other menu elements.
    /// </summary>
    internal interface ISubMenuItemModel : IBaseMenuItemModel
    {
    }

    /// <summary>
    /// A separator, optionally with a header title, before the elements it holds.
    /// </summary>
    internal interface ISeparatorMenuItemModel : IBaseMenuItemModel
    {
    }
}
