// Stand-in for Xilium.CefGlue (CEF binding): browser, frame, request/response and the resource and scheme
// handler base classes. Without a native CEF nothing creates these requests or calls the handlers.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;

namespace Xilium.CefGlue
{
    public sealed class CefBrowser
    {
        public int Identifier { get; }
    }

    public sealed class CefFrame
    {
        public long Identifier { get; }
    }

    public sealed class CefPostDataElement
    {
        private readonly byte[] _bytes;

        /// <summary>
        /// _bytes is never assigned in this stub, so GetBytes always gives null; in CefGlue it
        /// gives the element's data.
        /// </summary>
        public byte[] GetBytes() { return _bytes; }
    }

    public sealed class CefPostData
    {
        private readonly List<CefPostDataElement> _elements = new List<CefPostDataElement>();

        public int Count => _elements.Count;

        public CefPostDataElement[] GetElements() { return _elements.ToArray(); }
    }

    public sealed class CefRequest
    {
        public string Url { get; set; }

        public CefPostData PostData { get; set; }
    }

    public sealed class CefResponse
    {
        private NameValueCollection _headers = new NameValueCollection();

        public int Status { get; set; }

        public string StatusText { get; set; }

        public string MimeType { get; set; }

        public NameValueCollection GetHeaderMap() { return new NameValueCollection(_headers); }

        public void SetHeaderMap(NameValueCollection headers) { _headers = new NameValueCollection(headers); }
    }

    public abstract class CefCallbackBase : IDisposable
    {
        /// <summary>
        /// Dispose is empty here; in CefGlue it releases the native CEF object the wrapper refers
        /// to.
        /// </summary>
        public void Dispose() { }
    }

    public sealed class CefCallback : CefCallbackBase
    {
        /// <summary>
        /// Continue does nothing in this stub; in CEF it resumes a request whose handling was left
        /// pending.
        /// </summary>
        public void Continue() { }
    }

    public sealed class CefResourceSkipCallback : CefCallbackBase { }

    public sealed class CefResourceReadCallback : CefCallbackBase { }

    public abstract class CefResourceHandler : IDisposable
    {
        protected abstract bool Open(CefRequest request, out bool handleRequest, CefCallback callback);

        protected abstract void GetResponseHeaders(CefResponse response, out long responseLength, out string redirectUrl);

        protected abstract bool Skip(long bytesToSkip, out long bytesSkipped, CefResourceSkipCallback callback);

        protected abstract bool Read(Stream dataOut, int bytesToRead, out int bytesRead, CefResourceReadCallback callback);

        protected abstract void Cancel();

        protected virtual bool ProcessRequest(CefRequest request, CefCallback callback) { return false; }

        protected virtual bool ReadResponse(Stream response, int bytesToRead, out int bytesRead, CefCallback callback)
        {
            bytesRead = 0;
            return false;
        }

        protected virtual void Dispose(bool disposing) { }

        public void Dispose()
        {
            Dispose(true);
        }
    }

    public abstract class CefSchemeHandlerFactory : IDisposable
    {
        protected abstract CefResourceHandler Create(CefBrowser browser, CefFrame frame, string schemeName, CefRequest request);

        protected virtual void Dispose(bool disposing) { }

        public void Dispose()
        {
            Dispose(true);
        }
    }
}
