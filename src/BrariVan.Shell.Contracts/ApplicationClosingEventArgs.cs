/*
 * Adds nothing to its base, so handlers that receive it can only add messages through the
 * inherited AddMessage.
 */
namespace BrariVan.Shell.Contracts
{
    public class ApplicationClosingEventArgs : EventArgsWithMessages
    {
    }
}
