/*
 * Launch message for executable apps; it keeps the base LaunchMessage data and only adds dispatch
 * to the executable-specific Visit overload.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Exe
{
    using Applications.Contracts;
    using Applications.Contracts.AppLaunch.Exe;

    internal sealed class ExeAppLaunchMessage : LaunchMessage, IExeAppLaunchMessage
    {
        public ExeAppLaunchMessage(IToolbarApp app, LaunchParameters parameters)
            : base(app, parameters)
        {
        }

        public override void Accept(ILaunchMessageVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
