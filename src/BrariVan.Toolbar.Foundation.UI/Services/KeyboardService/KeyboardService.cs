/*
 * Exposes WPF's current keyboard modifier state through two keyboard service interfaces.
 */
using System.Windows.Input;

namespace BrariVan.Toolbar.Foundation.UI.Services.KeyboardService
{
    internal class KeyboardService : IKeyboardService, GarlaTro.UI.Utility.IKeyboardService
    {
        public ModifierKeys Modifiers => Keyboard.Modifiers;
    }
}
