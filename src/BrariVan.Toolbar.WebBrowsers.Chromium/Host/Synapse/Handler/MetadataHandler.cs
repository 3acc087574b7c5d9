/*
 * Serves the current Synapse metadata XML as the response body. The constructor builds a
 * SynapseJsMetadataService from the options' metadata directory and default action timeout, and
 * encodes its CurrentMetadataXml as UTF-8 once. ReadResponse then copies that byte array out in
 * chunks and tracks its progress in _current.
 */
using System.IO;
using System.Net;

using BrariVan.Synapse.WebBrowser;
using BrariVan.Synapse.WebBrowser.Internal;

using Xilium.CefGlue;
using Encoding = System.Text.Encoding;

namespace BrariVan.Toolbar.WebBrowsers.Chromium.Host.Synapse.Handler
{
    internal sealed class MetadataHandler : CefResourceHandler
    {
        private readonly byte[] _responseData;
        /// <summary>
        /// Offset of the next byte to send. It only grows, so one instance serves its body once.
        /// </summary>
        private int _current;

        public MetadataHandler(ISynapseJsOptions options)
        {
            var service = new SynapseJsMetadataService(options.MetadataDirectory, options.DefaultActionTimeout);

            _responseData = Encoding.UTF8.GetBytes(service.CurrentMetadataXml);
            _current      = 0;
        }

        protected override void Cancel() { }

        protected override bool Skip(long bytesToSkip, out long bytesSkipped, CefResourceSkipCallback callback)
        {
            bytesSkipped = -2L;
            return false;
        }

        protected override bool Read(Stream dataOut, int bytesToRead, out int bytesRead, CefResourceReadCallback callback)
        {
            callback.Dispose();
            bytesRead = -1;
            return false;
        }

        protected override bool Open(CefRequest request, out bool handleRequest, CefCallback callback)
        {
            callback.Dispose();
            handleRequest = false;
            return false;
        }

        protected override void GetResponseHeaders(CefResponse response, out long responseLength, out string redirectUrl)
        {
            response.Status = (int)HttpStatusCode.OK;
            response.StatusText = "Enabled";

            var nameValueCollection = response.GetHeaderMap();
            nameValueCollection.Set("Access-Control-Allow-Origin", "*");
            response.SetHeaderMap(nameValueCollection);

            // This is the UTF-8 byte count, not the character count, so multibyte characters are
            // counted correctly.
            responseLength = _responseData.Length;

            redirectUrl = null;
        }

        protected override bool ProcessRequest(CefRequest request, CefCallback callback)
        {
            callback.Continue();
            return true;
        }

        protected override bool ReadResponse(Stream response, int bytesToRead, out int bytesRead, CefCallback callback)
        {
            int    available      = _responseData.Length - _current;
            // Sends the smaller of what remains and what CEF asked for, so the write never runs
            // past the end of the array.
            bytesRead = available > bytesToRead ? bytesToRead : available;

            response.Write(_responseData, _current, bytesRead);
            _current += bytesRead;

            // For a 10-byte body read 4 bytes at a time, _current goes 4, 8, 10 and the calls
            // return true, true, false.
            return _current != _responseData.Length;
        }
    }
}
