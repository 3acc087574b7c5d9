/*
 * Single operation that shows a ribbon window from a NewRibbonWindowLaunchContextRequestDto.
 */
namespace GarlaTro.Magneto.UI
{
    public interface IRibbonWindowLauncherService
    {
        void ShowRibbonWindow(NewRibbonWindowLaunchContextRequestDto newRibbonWindowRequest);
    }
}
