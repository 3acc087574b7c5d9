using System.Net.Http;

namespace BrariVan.Toolbar.DataAccess.Http.Infrastructure
{
    /// <summary>
    /// Adds no behaviour of its own beyond the base class.
    /// </summary>
    public class DeleteResponse : Response, IDeleteResponse
    {
        public DeleteResponse(HttpResponseMessage httpResponseMessage) : base(httpResponseMessage)
        {
        }
    }
}
