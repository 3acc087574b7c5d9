/*
 * Forwards renderer analytic strings and API events, each tagged with cefBrowserId, as one-way
 * calls whose handler errors never reach the caller.
 */
using System.ServiceModel;

namespace BrariVan.Toolbar.WebBrowsers.Contracts
{
    [ServiceContract]
    public interface IRendererCallbackHandler
    {
        [OperationContract(IsOneWay = true)]
        void RegisterAnalyticEvent(int cefBrowserId, string analyticEvents);

        [OperationContract(IsOneWay = true)]
        void RegisterAPIAnalyticEvent(int cefBrowserId, string @object, string context);
    }
}
