/*
 * Handles the exit of Magneto web, given its exit code.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto
{
    public interface IMagnetoWebExitHandler
    {
        void HandleMagnetoWebExit(int exitCode);
    }
}
