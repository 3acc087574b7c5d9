/*
 * Answers the three kinds of discovery request through overloads of one method. Each overload
 * takes the request and the application connection that sent it and returns a model response
 * asynchronously; the request's static type decides which overload runs.
 */
using System.Threading.Tasks;
using BrariVan.Synapse.Messaging.Server.Model.Request;

namespace BrariVan.Synapse.Messaging.Server.Model.Discovery
{
    internal interface IDiscoveryModel
    {
        Task<Request.Response> HandleDiscoveryRequestAsync(IDiscoverByApplicationRequest discoveryRequest,
            IApplicationConnection connection);

        Task<Request.Response> HandleDiscoveryRequestAsync(IDiscoverByActionRequest discoveryRequest, IApplicationConnection connection);

        Task<Request.Response> HandleDiscoveryRequestAsync(IDiscoverByParametersRequest discoveryRequest, IApplicationConnection connection);
    }
}
