/*
 * Menu element that carries an ICommand; setting Command raises no PropertyChanged.
 */
using System.Windows.Input;
using BrariVan.Common;

namespace GarlaTro.UI.Contracts.Modularity.Controllers.Menu
{
    public sealed class CommandMenuElementDescriptor : MenuElementDescriptor
    {
        public ICommand Command
        {
            get; set;
        }
    }
}
