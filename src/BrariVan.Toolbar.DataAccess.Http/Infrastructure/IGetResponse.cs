/*
 * Extends IResponse with content headers and ways to read the body as a string (optionally with a
 * read timeout), a stream, a byte array or a deserialized T.
 */
using System;
using System.IO;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess.Http.Infrastructure
{
    public interface IGetResponse : IResponse
    {
        HttpContentHeaders ContentHeaders { get; }

        Task<string> ReadContentAsStringAsync();

        Task<string> ReadContentAsStringAsync(TimeSpan contentReadTimeout);

        Task<Stream> ReadContentAsStreamAsync();

        Task<T> ReadContentAsAsync<T>();
        Task<byte[]> ReadAsByteArrayAsync();
    }
}
