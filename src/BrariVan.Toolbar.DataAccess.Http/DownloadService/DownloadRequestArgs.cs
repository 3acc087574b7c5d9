/*
 * Holds the parameters for one download request, which DownloadRequestInvoker turns into a GET
 * with optional conditional and range headers.
 */
using System;

namespace BrariVan.Toolbar.DataAccess.Http.DownloadService
{
    internal class DownloadRequestArgs
    {
        public Uri Uri { get; set; }

        public bool ProvideWebSsoCookie { get; set; }
        
        public DateTimeOffset? IfModifiedSince { get; set; }
        
        /// <summary>
        /// FromByte and ToByte form an inclusive byte range, and either one may be left open.
        /// </summary>
        public long? FromByte { get; set; }
        
        public long? ToByte { get; set; }

        public override string ToString()
        {
            return string.Format("[Uri: {0}, ProvideWebSsoCookie: {1}, IfModifiedSince: {2}, FromByte: {3}, ToByte: {4}]", Uri, ProvideWebSsoCookie, IfModifiedSince, FromByte, ToByte);
        }
    }
}
