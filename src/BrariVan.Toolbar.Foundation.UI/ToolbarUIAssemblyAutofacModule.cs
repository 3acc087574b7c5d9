using System.Linq;
using System.Reflection;
using Autofac;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.UI.Workspaces;

namespace BrariVan.Toolbar.Foundation.UI
{
    /// <seealso cref="Autofac.Module" />
    /// Every <see cref="ViewModelBase" /> type of a derived module's part that is not
    /// registered manually is registered by its implemented interfaces, and each activated
    /// instance is recorded in the object registrations.
    public abstract class ToolbarUIAssemblyAutofacModule : ToolbarAutofacModule
    {
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);
            // Activation hooks run for every view model resolved from this assembly, recording
            // each instance under "View Models".
            builder.RegisterTypes(OwnTypes(GetType().Assembly, builder))
                   .OnActivated(a => a.Context.Resolve<IObjectRegistrations>().Register(a.Instance, "View Models"))
                   .Where(t => IsManuallyRegistered(t) == false)
                   .AssignableTo<ViewModelBase>()
                   .AsImplementedInterfaces()
                   .ExternallyOwned();
            builder.RegisterType<AppAlreadyRunningScreenViewModel>()
                   .As<IAppAlreadyRunningScreenViewModel>()
                   .ExternallyOwned();
            builder.RegisterType<InsufficientPermissionScreenViewModel>()
                   .As<IInsufficientPermissionScreenViewModel>()
                   .ExternallyOwned();
            builder.RegisterType<SessionExpiredScreenViewModel>().As<ISessionExpiredScreenViewModel>().ExternallyOwned();
        }
    }
}
