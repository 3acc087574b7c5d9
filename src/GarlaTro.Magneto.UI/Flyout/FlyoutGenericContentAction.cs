/*
 * Immutable description of a button in generic flyout content: a Guid key, label text, the command
 * it runs and a primary flag, all set once in the constructor.
 */
using System;
using System.Windows.Input;
using GarlaTro.UI.Contracts.Flyout;

namespace GarlaTro.Magneto.UI.Flyout
{
    public class FlyoutGenericContentAction : IFlyoutGenericContentAction
    {
        public FlyoutGenericContentAction(Guid key, string text, ICommand command, bool isPrimary = false)
        {
            Key = key;
            Text = text;
            Command = command;
            IsPrimary = isPrimary;
        }

        public Guid Key { get; private set; }
        public string Text { get; private set; }
        public bool IsPrimary { get; private set; }
        public ICommand Command { get; private set; }
    }
}
