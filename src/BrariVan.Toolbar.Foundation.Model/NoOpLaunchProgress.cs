/*
 * Shared ILaunchProgress that ignores every reported status; its private constructor leaves
 * Instance as the only object of the class.
 */
namespace BrariVan.Toolbar.Foundation.Model
{
    public class NoOpLaunchProgress : ILaunchProgress
    {
        public static readonly ILaunchProgress Instance = new NoOpLaunchProgress();

        private NoOpLaunchProgress()
        {
        }

        public void Report(IProgressStatus value)
        {
        }
    }
}
