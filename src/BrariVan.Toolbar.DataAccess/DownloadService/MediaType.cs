/*
 * Media types a download can report, with Unknown first.
 */
namespace BrariVan.Toolbar.DataAccess.DownloadService
{
    public enum MediaType
    {
        Unknown,
        ApplicationXml,
        TextXml,
        ApplicationXJavaJnlpFile
    }
}
