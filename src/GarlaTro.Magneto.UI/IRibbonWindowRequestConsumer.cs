/*
 * Raises ShowRibbonWindowRequested with the same request type that
 * IRibbonWindowLauncherService.ShowRibbonWindow accepts.
 */
using System;

namespace GarlaTro.Magneto.UI
{
    public interface IRibbonWindowRequestConsumer
    {
        event Action<NewRibbonWindowLaunchContextRequestDto> ShowRibbonWindowRequested;
    }
}
