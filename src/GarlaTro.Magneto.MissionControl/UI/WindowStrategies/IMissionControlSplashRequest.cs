/*
 * Pairs a splash request with a mode that is either the default or delayed.
 */
using GarlaTro.Magneto.Contracts;

namespace GarlaTro.Magneto.MissionControl.UI.WindowStrategies
{
    internal interface IMissionControlSplashRequest
    {
        SplashScreenMode SplashScreenMode { get; }
        ISplashRequest Request { get; }
    }
    internal enum SplashScreenMode
    {
        Default,
        Delay
    }
}
