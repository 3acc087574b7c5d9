/*
 * Converts integer pixel widths and heights into WPF units.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Web
{
    public interface IPixelTransformationService
    {
        double TransformPixelWidthToWpf(int width);

        double TransformPixelHeightToWpf(int height);
    }
}
