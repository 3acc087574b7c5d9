/*
 * Adds no behaviour of its own; it hands the response message to GetResponse.
 */
using System.Net.Http;

namespace BrariVan.Toolbar.DataAccess.Http.Infrastructure
{
    public class PostResponse : GetResponse, IPostResponse
    {
        public PostResponse(HttpResponseMessage httpResponseMessage) : base(httpResponseMessage)
        {
        }
    }
}
