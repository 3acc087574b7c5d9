/*
 * Downloaded content range given as From, To and Length, each a long.
 */
namespace BrariVan.Toolbar.DataAccess.Http.DownloadService
{
    internal interface IDownloadContentRange
    {
        long From { get; }
        long To { get; }
        long Length { get; }
    }
}
