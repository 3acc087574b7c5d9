/*
 * Sends an XDocument as an HTTP request body of UTF-8 "application/xml". The XML is written
 * straight into the request stream on a thread-pool task, with the XML declaration left out unless
 * None is chosen.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.DataAccess.Http.Infrastructure.Content
{
    internal class XDocumentContent : HttpContent
    {
        private readonly XDocument _xDocument;
        private readonly Options _options;

        public XDocumentContent(XDocument xDocument, Options options = Options.OmitXmlDeclaration)
        {
            Argument.RequireNotNull(xDocument, nameof(xDocument));
            
            _xDocument = xDocument;
            _options = options;
            // The charset matches the UTF8 encoding the writer uses, so the header and the bytes
            // agree.
            Headers.ContentType = new MediaTypeHeaderValue("application/xml")
            {
                CharSet = "utf-8"
            };
        }

        public XDocumentContent(XElement rootElement, Options options = Options.OmitXmlDeclaration)
            : this(new XDocument(rootElement), options)
        { }

        /// <summary>
        /// Disposing the writer flushes it, so the whole document reaches the stream before the
        /// task completes.
        /// </summary>
        protected override Task SerializeToStreamAsync(Stream stream, TransportContext context)
        {
            return TaskHelper.ScheduleOnThreadPool(() =>
            {
                var xmlWriterSettings = new XmlWriterSettings()
                {
                    OmitXmlDeclaration = _options.HasFlag(Options.OmitXmlDeclaration),
                    Encoding = Encoding.UTF8
                };

                using (var xmlWriter = XmlWriter.Create(stream, xmlWriterSettings))
                {
                    _xDocument.Save(xmlWriter);
                }
            });
        }

        /// <summary>
        /// Returning false reports the length as unknown, so it is not computed before
        /// serialization.
        /// </summary>
        protected override bool TryComputeLength(out long length)
        {
            length = -1;
            return false;
        }

        /// <summary>
        /// Default equals OmitXmlDeclaration; pass None to write the declaration.
        /// </summary>
        [Flags]
        public enum Options
        {
            None = 0,
            OmitXmlDeclaration = 1,

            Default = OmitXmlDeclaration
        }
    }
}
