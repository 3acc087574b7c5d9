/*
 * Turns each ShowRibbonWindow call into a ShowRibbonWindowRequested event carrying the same
 * request; the empty default handler lets it fire with no subscribers.
 */
using System;

namespace GarlaTro.Magneto.UI;

internal class RibbonWindowLauncherBridge : IRibbonWindowLauncherService, IRibbonWindowRequestConsumer {
    public event Action<NewRibbonWindowLaunchContextRequestDto> ShowRibbonWindowRequested = _ => { };

    public void ShowRibbonWindow(NewRibbonWindowLaunchContextRequestDto newRibbonWindowRequest) {
        ShowRibbonWindowRequested(newRibbonWindowRequest);
    }
}
