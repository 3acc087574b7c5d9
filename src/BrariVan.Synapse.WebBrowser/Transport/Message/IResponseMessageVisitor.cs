/*
 * Visit overloads, one per response message kind: proxy generation, events, the three observer
 * notifications and action invocation.
 */
namespace BrariVan.Synapse.WebBrowser.Transport.Message
{
    public interface IResponseMessageVisitor
    {
        void Visit(GenerateProxiesMessage message);
        void Visit(OnEventMessage message);
        void Visit(OnNextNotificationMessage message);
        void Visit(OnErrorNotificationMessage message);
        void Visit(OnCompleteNotificationMessage message);
        void Visit(InvokeActionMessage message);
    }
}
