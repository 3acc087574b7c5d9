/*
 * Media type strings kept as constants so code that sends or checks HTTP content types uses one
 * spelling of each.
 */
namespace BrariVan.Toolbar.DataAccess.Http.Infrastructure
{
    /// <summary>
    /// Commonly used media type strings
    /// </summary>
    internal static class MediaTypeConstants
    {
        public const string ApplicationXml = "application/xml";
        public const string ApplicationJson = "application/json";
        public const string ApplicationJsonDiff = "application/json-diff";
        public const string ApplicationXJavaJnlpFile = "application/x-java-jnlp-file";
        public const string ApplicationFormUrlEncoded = "application/x-www-form-urlencoded";
        public const string TextPlain = "text/plain";
        public const string TextXml = "text/xml";
        /// <summary>
        /// The JSON text type uses the x-json subtype, not json.
        /// </summary>
        public const string TextJson = "text/x-json";
    }
}
