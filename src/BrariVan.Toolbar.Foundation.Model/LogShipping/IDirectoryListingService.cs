/*
 * Writes a listing of a directory to a given file.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.LogShipping
{
    internal interface IDirectoryListingService
    {
        Task CreateListing(string directoryPath, string filePath);
    }
}
