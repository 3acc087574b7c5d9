/*
 * Declares one async interop initialization step that reports progress.
 */
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.Plexus;

public interface IInteropInitializationService
{
    Task Initialize(IProgress<IProgressStatus> progress);
}
