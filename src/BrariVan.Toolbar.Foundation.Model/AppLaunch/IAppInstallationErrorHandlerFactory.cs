/*
 * Despite the Factory name, neither method returns a created object: one handles an install error
 * by exit code and the other checks disk space, with the total byte count nullable.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
    public interface IAppInstallationErrorHandlerFactory
    {
        void HandleError(string appKey, string appName, int exitCode, string appInstanceId);
        bool InsufficientDiskSpaceError(string fileName, string targetFilePath, long? totalBytes);
    }
}
