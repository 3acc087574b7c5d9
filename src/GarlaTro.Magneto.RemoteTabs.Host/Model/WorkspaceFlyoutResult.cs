/*
 * Defines the fixed set of workspace dialog outcomes. Each outcome pairs a constant Guid with a
 * display name and hands both to the FlyoutResult base. The private constructor means new outcomes
 * can only be created inside this class. Dialog code elsewhere attaches these outcomes to action
 * buttons and compares against them.
 */
using System;
using GarlaTro.UI.Contracts.Flyout;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
    public sealed class WorkspaceFlyoutResult : FlyoutResult
    {
        /// <summary>
        /// Private, so the six static fields below are the only instances of this type.
        /// </summary>
        private WorkspaceFlyoutResult(Guid key, string readableName) : base(key, readableName) {}

        private static readonly Guid SaveAndExitGuid = Guid.Parse("{02CB7862-9006-4E5F-9A47-8D9835FB3C7F}");

        private static readonly Guid DiscardAndExitGuid = Guid.Parse("{629D329C-3359-4B2B-A7B5-C19AF83E0909}");

        private static readonly Guid DeleteGuid = Guid.Parse("{A569F42D-8975-43DE-A773-290935E80E94}");

        private static readonly Guid ApplyGuid = Guid.Parse("{D6389074-AC06-4CFE-B06D-684BCF4C36AC}");

        private static readonly Guid CheckMyChoiceGuid = Guid.Parse("{FA5B340B-E129-4DC0-93A4-39FBBDF2BC93}");

        private static readonly Guid UnCheckMyChoiceGuid = Guid.Parse("{52A164A2-5DAB-494C-AE35-F39A4580814C}");

        /// <summary>
        /// These instances must stay declared after the Guid fields. Static initializers run in
        /// textual order, so moving them above would construct them with Guid.Empty keys.
        /// </summary>
        public static readonly WorkspaceFlyoutResult SaveAndExit = new WorkspaceFlyoutResult(SaveAndExitGuid, "Save & Exit");
        public static readonly WorkspaceFlyoutResult DiscardAndExit = new WorkspaceFlyoutResult(DiscardAndExitGuid, "Exit w/o Saving");
        public static readonly WorkspaceFlyoutResult Delete = new WorkspaceFlyoutResult(DeleteGuid, "Delete");
        public static readonly WorkspaceFlyoutResult Apply = new WorkspaceFlyoutResult(ApplyGuid, "Apply");
        public static readonly WorkspaceFlyoutResult CheckMyChoice = new WorkspaceFlyoutResult(CheckMyChoiceGuid, "CheckMyChoice");
        public static readonly WorkspaceFlyoutResult UnCheckMyChoice = new WorkspaceFlyoutResult(UnCheckMyChoiceGuid, "UnCheckMyChoice");
    }
}
