/*
 * Describes the video adapter for system reports. Only VideoMode is settable; every other value is
 * read-only.
 */
namespace BrariVan.Toolbar.DataAccess.Analytic.MISService
{
    public interface IVideoAdapterInfo
    {
        string VideoAdapterName { get; }

        string VideoDriverVersion { get; }

        string VideoDriverDate { get; }

        string VideoMode { get; set; }

        long VideoMemory { get; }

        int WpfRenderingTier { get; }
    }
}
