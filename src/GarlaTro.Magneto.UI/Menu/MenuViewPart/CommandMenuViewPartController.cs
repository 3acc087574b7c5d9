/*
 * Exposes the command of a command menu item whose view part is immutable; setting a new command
 * swaps in a rebuilt part instead of changing the existing one.
 */
using System.Windows.Input;
using GarlaTro.Magneto.UI.Menu.Models;
using GarlaTro.UI.Contracts.Modularity.Controllers.Menu;

namespace GarlaTro.Magneto.UI.Menu.MenuViewPart
{
    /// <summary>
    /// Represents class for control command menu items
    /// </summary>
    internal class CommandMenuViewPartController : BaseMenuViewPartController, ICommandMenuElement
    {
        /// <summary>
        /// <inheritdoc cref="BaseMenuViewPartController.BaseMenuViewPartController"/>
        /// </summary>
        public CommandMenuViewPartController(IMagnetoComponentMenuInstanceContext componentMenuInstanceContext, IMenuViewPart viewPart, IMenuViewPartController parent) : base(componentMenuInstanceContext, viewPart, parent)
        {

        }

        /// <summary>
        /// <inheritdoc cref="ICommandMenuElement.Command"/>
        /// </summary>
        public ICommand Command
        {
            // This cast throws InvalidCastException if the current part's model is not an
            // ICommandMenuItemModel.
            get { return ((ICommandMenuItemModel)Part.ComponentModel).Command; }
            set
            {
                EnsureNotDisposed();
                // The old and new parts are both captured inside the synchronized block, so the
                // tracker is given a matching pair.
                ComponentMenuInstanceContext.Synchronized(tracker =>
                {
                    // The old part has to be saved before Part is reassigned, because the tracker
                    // needs both parts to know which one to replace.
                    IMenuViewPart current = Part;
                    // SetComponentModel copies the key, owner, order and child items, so only the
                    // model carrying the new command changes.
                    Part = Part.SetComponentModel(((ICommandMenuItemModel)Part.ComponentModel).UpdateCommand(value));
                    tracker.Replace(this, current, Part);
                });
            }
        }
    }
}
