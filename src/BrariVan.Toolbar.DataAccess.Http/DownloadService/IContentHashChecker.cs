/*
 * Checks downloaded content in a stream against an expected ContentHash, returning nothing.
 */
using System.IO;
using BrariVan.Toolbar.DataAccess.DownloadService;

namespace BrariVan.Toolbar.DataAccess.Http.DownloadService
{
    internal interface IContentHashChecker
    {
        void EnsureContentHash(Stream content, ContentHash expectedContentHash);
    }
}
