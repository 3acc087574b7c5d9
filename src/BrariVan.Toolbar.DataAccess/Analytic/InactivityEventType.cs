/*
 * Inactivity events, each tagged with a lowercase hyphenated Description such as lock-app for
 * LockApp, giving text distinct from the member name.
 */
using System.ComponentModel;

namespace BrariVan.Toolbar.DataAccess.Analytic
{
    public enum InactivityEventType
    {
        [Description("lock-app")]
        LockApp,
        [Description("unlock-app")]
        UnlockApp,
        [Description("activation-canceled")]
        ActivationCanceled,
        [Description("app-asked-for-activation")]
        AppAskedForActivation,
        [Description("app-subscribed")]
        AppSubscribed,
        [Description("kill-app")]
        KillApp,
        [Description("pseudo-lock")]
        PseudoLock
    }
}
