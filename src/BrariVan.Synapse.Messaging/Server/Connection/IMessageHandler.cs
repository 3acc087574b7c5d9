/*
 * Declares an asynchronous callback that receives raw bytes arriving on a messaging connection.
 */
using System.Threading.Tasks;

namespace BrariVan.Synapse.Messaging.Server.Connection
{
    public interface IMessageHandler
    {
        Task HandleDataAsync(IMessagingConnection connection, byte[] message);
    }
}
