/*
 * Lists where a close action came from. Undefined is the first member, so it is the default value.
 */
#nullable enable
namespace Xceed.Wpf.AvalonDock
{
    public enum CloseActionSource
    {
        Undefined,
        User,
    }
}
