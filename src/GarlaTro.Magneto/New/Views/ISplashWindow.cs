/*
 * Operations the splash controller performs on its window, which in turn publishes
 * ISplashWindowEvent notifications to subscribers. Setters cover geometry, window state, Z-order
 * relative to another window handle, the stage view model and application branding. Enable,
 * Disable, ShowTopMost, DragMove, BringWindowToFront and Close act on the window itself.
 */
using System;
using System.Windows;
using System.Windows.Media;
using GarlaTro.Magneto.New.Views.Events;
using GarlaTro.Magneto.ViewModel;

namespace GarlaTro.Magneto.New.Views;

internal interface ISplashWindow : IObservable<ISplashWindowEvent>
{
    double AnimationSizeCoefficient { get; }
    WindowState WindowState { get; set; }
    void SetWindowRect(Rect rect);

    void SetSplashScreenContentSize(Size rect);

    void Enable();

    void Disable();

    void ShowTopMost();

    void Close();

    void DragMove();

    void SetBehindWindow(IntPtr behindWindowHandle);

    void SetStage(IStageViewModel stage);

    void SetApplicationName(string applicationName);

    void SetApplicationVersion (string applicationVersion);

    void SetApplicationIcon(ImageSource icon);

    void SetBrandIcon(ImageSource icon);

    void SetSnapshot (ImageSource icon);

    void BringWindowToFront ();
}
