/*
 * Looks up hosted one-shot and streaming actions by ActionReference.
 */
namespace BrariVan.Synapse.Client.Protocol
{
    public interface IActionHost
    {
        IHostedAction GetAction(ActionReference actionReference);

        IHostedStreamingAction GetStreaming(ActionReference actionReference);
    }
}
