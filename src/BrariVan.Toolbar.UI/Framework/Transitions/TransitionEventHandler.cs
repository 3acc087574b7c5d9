/*
 * Delegate type for transition events, taking the sender and a TransitionEventArgs.
 */
namespace BrariVan.Toolbar.UI.Framework.Transitions
{
    public delegate void TransitionEventHandler(object sender, TransitionEventArgs e);
}
