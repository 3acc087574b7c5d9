/*
 * Defines the fixed What's New flyout outcomes (open the learn-more link, go next, go back) as
 * shared FlyoutResult instances, each built from its own Guid key and a readable name.
 */
using System;
using GarlaTro.UI.Contracts.Flyout;

namespace GarlaTro.Magneto.UI.WhatsNew
{
    public sealed class WhatsNewFlyoutResult : FlyoutResult
    {
        private static readonly Guid OpenLearnMoreLinkGuid = Guid.Parse("{C1C112A9-E796-451F-950E-A45E4C09E976}");
        private static readonly Guid NextGuid = Guid.Parse("{A8479498-B4C8-4F99-8AD5-15325024B1AE}");
        private static readonly Guid BackGuid = Guid.Parse("{BC64D1C6-403A-4057-9B4B-209BEADFB1FD}");

        public static readonly WhatsNewFlyoutResult OpenLearnMoreLink = new WhatsNewFlyoutResult(OpenLearnMoreLinkGuid, "OpenLearnMoreLink");
        public static readonly WhatsNewFlyoutResult Next = new WhatsNewFlyoutResult(NextGuid, "Next");
        public static readonly WhatsNewFlyoutResult Back = new WhatsNewFlyoutResult(BackGuid, "Back");


        /// <summary>
        /// The constructor is private, so the three public fields are the only instances there can
        /// be.
        /// </summary>
        private WhatsNewFlyoutResult(Guid key, string readableName) : base(key, readableName)
        {
        }
    }
}
