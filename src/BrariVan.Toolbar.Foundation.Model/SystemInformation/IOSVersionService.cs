/*
 * Contract exposing the operating system description as one read-only property.
 */
namespace BrariVan.Toolbar.Foundation.Model.SystemInformation
{
    public interface IOSVersionService
    {
        OSDescription Description { get; }
    }
}
