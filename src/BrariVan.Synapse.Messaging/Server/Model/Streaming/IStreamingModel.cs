/*
 * Drives streaming through the model with seven asynchronous operations, each given the
 * application connection the message arrived on. Starting a stream and disposing of it are
 * requests. Five overloads of HandleStreamingResponseAsync take the complete, subscription, ready,
 * data and data-processed responses, chosen by the argument's static type. Each operation returns
 * a task of a model response.
 */
using System.Threading.Tasks;
using BrariVan.Synapse.Messaging.Server.Model.Request;
using BrariVan.Synapse.Messaging.Server.Model.Request.Streaming;

namespace BrariVan.Synapse.Messaging.Server.Model.Streaming
{
    internal interface IStreamingModel
    {
        Task<Request.Response> HandleStreamingResponseAsync(IStreamingCompleteResponse response, IApplicationConnection connection);

        Task<Request.Response> HandleStreamingResponseAsync(IStreamingSubscriptionResponse response, IApplicationConnection connection);

        Task<Request.Response> HandleStreamingResponseAsync(IStreamingReadyResponse response, IApplicationConnection connection);

        Task<Request.Response> HandleStreamingResponseAsync(IStreamingDataResponse response, IApplicationConnection connection);

        Task<Request.Response> HandleStreamingResponseAsync(IStreamingDataProcessedResponse response, IApplicationConnection connection);

        Task<Request.Response> StartStreamingAsync(IStreamingRequest request, IApplicationConnection connection);

        Task<Request.Response> CompleteStreamingAsync(IStreamingDisposeRequest request, IApplicationConnection connection);
    }
}
