/*
 * Re-indents XML and JSON text for logging. Malformed input throws to the caller, and
 * LoggingHandler catches that and logs the raw text instead.
 */
using System.IO;
using System.Xml;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace BrariVan.Toolbar.DataAccess.Http.Infrastructure
{
    internal static class StringFormattingHelper
    {
        internal static string FormatXml(string xml)
        {
            using (var sr = new StringReader(xml.Trim()))
            using (var reader = XmlReader.Create(sr, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
            {
                XDocument doc = XDocument.Load(reader);
                return doc.ToString(SaveOptions.None);
            }
        }

        internal static string FormatJson(string jsonText)
        {
            return JToken.Parse(jsonText).ToString(Newtonsoft.Json.Formatting.Indented);
        }
    }
}
