using System;

namespace BrariVan.Toolbar.Foundation.Model
{
    /// <summary>
    /// Receives the progress reports of a launch or of a startup step.
    /// </summary>
    public interface ILaunchProgress : IProgress<IProgressStatus>
    {
    }
}
