using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto
{
    /// <summary>
    /// The launch message of an entry point opened in a Magneto window (a workspace app); a web
    /// app's has its own form, MagnetoWebAppLaunchMessage.
    /// </summary>
    internal sealed class MagnetoAppLaunchMessage : LaunchMessage, IMagnetoAppLaunchMessage
    {
        public MagnetoAppLaunchMessage(IMagnetoApp app, LaunchParameters parameters)
            : base(app, parameters)
        {
            MagnetoAppLaunchDetails = app.MagnetoAppLaunchDetails;
            ProvidedInnerLayout = parameters.ProvidedInnerLayout;
            IsTopmost = parameters.IsTopmost;
        }

        public IMagnetoAppLaunchDetails MagnetoAppLaunchDetails { get; }
        public string ProvidedInnerLayout { get; }
        public bool IsTopmost { get; }

        /// <summary>
        /// As for Magneto web apps: popups and launches already in a prepared area skip it.
        /// </summary>
        public bool SkipAreaPreparation()
        {
            return LaunchInPreparedArea || MagnetoAppLaunchDetails.IsPopup;
        }

        public override void Accept(ILaunchMessageVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
