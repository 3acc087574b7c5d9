/*
 * Collects directories, named as included only if they exist, then builds an archive, optionally
 * limiting each subfolder. It is disposable, so dispose of it after building.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.LogShipping
{
    internal interface ILogArchiveBuilder : System.IDisposable
    {
        void IncludeDirectoryIfExist(string directoryPath, string targetDirectory = null);
        void IncludeAppLogDirectoryIfExist(AppLogInfo appLogInfo);
        Task<ILogArchive> Build(bool limitEachSubfolder, CleanUpPreferenceOverride cleanUpPreferenceOverride = null);
    }
}
