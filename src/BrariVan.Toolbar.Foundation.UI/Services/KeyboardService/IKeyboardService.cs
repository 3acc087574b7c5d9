/*
 * Reports which keyboard modifier keys are currently held down.
 */
using System.Windows.Input;

namespace BrariVan.Toolbar.Foundation.UI.Services.KeyboardService
{
    public interface IKeyboardService
    {
        ModifierKeys Modifiers { get; }
    }
}
