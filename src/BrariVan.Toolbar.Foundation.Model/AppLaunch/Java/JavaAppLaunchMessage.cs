using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Java;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Java
{
    /// <summary>
    /// The launch message of a Java Web Start app; it carries the runtime the app runs on.
    /// </summary>
    internal sealed class JavaAppLaunchMessage : LaunchMessage, IJavaAppLaunchMessage
    {
        public JavaAppLaunchMessage(IJavaApp app, LaunchParameters parameters)
            : base(app, parameters)
        {
            JavaAppDetails = app.JavaAppLaunchDetails;
        }

        public IJavaAppLaunchDetails JavaAppDetails { get; }

        public override void Accept(ILaunchMessageVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
