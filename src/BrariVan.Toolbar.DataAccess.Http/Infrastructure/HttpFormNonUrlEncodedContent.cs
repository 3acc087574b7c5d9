/*
 * Builds a form body by joining the pairs as key=value with &, without escaping, and sends it as
 * application/x-www-form-urlencoded.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace BrariVan.Toolbar.DataAccess.Http.Infrastructure
{
    internal class HttpFormNonUrlEncodedContent : ByteArrayContent
    {
        internal HttpFormNonUrlEncodedContent(IEnumerable<KeyValuePair<string,string>> formData) : base(CreateByteArrayFromFormData(formData))
        {
            Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
        }

        private static byte[] CreateByteArrayFromFormData(IEnumerable<KeyValuePair<string, string>> formData)
        {
            // Pairs go in as written, so {a,1},{b,2} gives a=1&b=2. ASCII encoding turns non-ASCII
            // characters into '?'.
            var content = string.Join("&", formData.Select(pair => $"{pair.Key}={pair.Value}"));
            return Encoding.ASCII.GetBytes(content);
        }
    }
}
