/*
 * Names four restart stages, valued 0 to 3 in declaration order.
 */
namespace GarlaTro.Magneto.MissionControl.Contracts
{
    public enum RestartApplicationBundleStage
    {
        LayoutSaved,
        Shutdown,
        LoadingLayout,
        LayoutLoaded
    }


}
