/*
 * Visit overloads, one per request message kind, for double dispatch through
 * IRequestMessage.Accept. Adding a message kind means adding an overload here, which every visitor
 * must then implement.
 */
namespace BrariVan.Synapse.WebBrowser.Transport.Message
{
    public interface IRequestMessageVisitor
    {
        void Visit(InitialiseRequestMessage message);
        void Visit(ConfigureRequestMessage message);
        void Visit(InvokeRequestMessage message);
        void Visit(DiscoverByApplicationRequestMessage message);
        void Visit(DiscoverByActionRequestMessage message);
        void Visit(DiscoverByInputRequestMessage message);
        void Visit(DiscoverByInputOutputRequestMessage message);
        void Visit(DiscoverRequestMessage message);
        void Visit(DisposeRequestRequestMessage message);
        void Visit(NotifyOnNextRequestMessage message);
        void Visit(NotifyOnErrorRequestMessage message);
        void Visit(NotifyOnCompletedRequestMessage message);
        void Visit(LogRequestMessage message);
        void Visit(DisposeRequestMessage message);
    }
}
