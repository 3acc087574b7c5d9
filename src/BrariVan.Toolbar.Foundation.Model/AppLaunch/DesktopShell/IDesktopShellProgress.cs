using System;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    /// <summary>
    /// Launch progress shown by the desktop shell; disposing it closes the progress.
    /// </summary>
    public interface IDesktopShellProgress : IProgress<IProgressStatus>, IDisposable
    {
    }
}
