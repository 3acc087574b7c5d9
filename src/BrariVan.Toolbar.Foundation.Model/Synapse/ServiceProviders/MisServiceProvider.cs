/*
 * Forwards MIS events from Synapse to the bespoke MIS service client without making the caller
 * wait for the remote call.
 */
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.Analytic.MISService;
using BrariVan.Toolbar.Synapse.Client;
using BrariVan.Toolbar.Synapse.Client.Provide;

namespace BrariVan.Toolbar.Foundation.Model.Synapse.ServiceProviders
{
    public class MisServiceProvider : IMisServiceProvider
    {
        private static readonly ILog Log = LogManager.GetLogger<MisServiceProvider>();
        private readonly IBespokeMISServiceClient _misServiceClient;

        public MisServiceProvider(IBespokeMISServiceClient misServiceClient)
        {
            _misServiceClient = misServiceClient;
        }
        
        public Task BookMisEvent(MisEventDto misEvent)
        {
            var eventType = misEvent.EventType;
            // The properties are copied into a new dictionary before the background call is
            // started.
            var parameters = misEvent.Properties.ToDictionary(x => x.Key, x => x.Value);
            TaskHelper.IgnoreAwait(
                TaskHelper.RunOnThreadPool(() => _misServiceClient.RegisterEvent(misEvent.ApplicationName, eventType, parameters)),
                Log, "Booking MIS Bespoke event failed"
            );
            // Returns a completed task at once; the registration runs on the thread pool, and its
            // task goes to IgnoreAwait with the log and message rather than to the caller.
            return TaskHelper.CompletedTask;
        }
    }
}
