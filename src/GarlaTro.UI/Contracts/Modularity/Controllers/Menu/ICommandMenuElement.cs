using BrariVan.Shell.Contracts.Modularity.Controllers;
using System.Windows.Input;

namespace GarlaTro.UI.Contracts.Modularity.Controllers.Menu
{
    /// <summary>
    /// Represents plain command menu element that can be added to the window menu.  
    /// </summary>
    public interface ICommandMenuElement : IMenuElement
    {
        /// <summary>
        /// Gets or sets command associated with this command menu element.
        /// </summary>
        ICommand Command { get; set; }
    }
}
