/*
 * Maps a media type string to the MediaType enum by exact, case-sensitive dictionary lookup, and
 * returns Unknown for anything not in the map; a null value makes Dictionary.TryGetValue throw.
 */
using System.Collections.Generic;
using BrariVan.Toolbar.DataAccess.DownloadService;
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.DataAccess.Http.Infrastructure
{
    internal class MediaTypeConverter : IConverter<string, MediaType>
    {
        private static readonly Dictionary<string, MediaType> Map = new Dictionary<string, MediaType>
        {
            {"application/xml", MediaType.ApplicationXml},
            {"text/xml", MediaType.TextXml},
            {"application/x-java-jnlp-file", MediaType.ApplicationXJavaJnlpFile}
        };

        public MediaType Convert(string value)
        {
            MediaType result;

            if (!Map.TryGetValue(value, out result))
                result = MediaType.Unknown;

            return result;
        }
    }
}
