/*
 * Describes an application type for display: the type string, a display name, and normal and
 * grayscale icons.
 */
namespace GarlaTro.UI.Contracts.Layout
{
    using System.Windows.Media;

    public interface IAppInfo
    {
        string AppType { get; }

        string DisplayName { get; }

        ImageSource Icon { get; }

        ImageSource GrayscaleIcon { get; }
    }
}
