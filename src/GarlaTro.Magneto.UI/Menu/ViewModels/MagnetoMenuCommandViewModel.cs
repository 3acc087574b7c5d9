/*
 * Exposes a menu model's command for binding. The constructor checks the component and scheduler,
 * wraps component.Command in a TaskSchedulerCommandDecorator built with the given scheduler, and
 * stores the key, parameter and shortcut. The item reports itself as always visible. Disposal
 * releases the base state first and then the wrapped command.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using GarlaTro.Magneto.UI.Menu.Models;
using GarlaTro.UI.Contracts.Menuitem;

using BrariVan.Common;
using BrariVan.Common.Commands;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.UI.Menu.ViewModels
{
    internal class MagnetoMenuCommandViewModel : BaseMagnetoMenuItemViewModel<ICommandMenuItemModel>, IMagnetoMenuCommandViewModel
    {
        /// <summary>
        /// This view model creates and owns the decorator, and OnDispose disposes it. Command
        /// exposes it as a plain ICommand.
        /// </summary>
        private readonly BaseCommandDecorator _command;

        public MagnetoMenuCommandViewModel(UiKey key, ICommandMenuItemModel component, TaskScheduler scheduler, object commandParameter, object tag = null, string shortcut = null)
            : base(component, tag)
        {
            // The base constructor has already run with component by the time these checks
            // execute.
            Guard.ArgumentIsNotNull(component, "component");
            Guard.ArgumentIsNotNull(scheduler, "scheduler");

            CommandParameter = commandParameter;
            _command = new TaskSchedulerCommandDecorator(component.Command, scheduler);
            Key = key;
            Shortcut = shortcut;
        }

        public UiKey Key { get; private set; }
        public ICommand Command { get { return _command; } }
        public object CommandParameter { get; private set; }
        public string Shortcut { get; private set; }

        protected override bool GetIsVisible()
        {
            // A command has no children, so its visibility is fixed at true and it never raises a
            // visibility change of its own.
            return true;
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            // The base is disposed before the decorator that was created in the constructor.
            _command.Dispose();
        }
    }
}
