/*
 * Registers the WebSSO factory and service by hand, then scans this module's assembly for types
 * whose names end in "ServiceClient", skips those IsManuallyRegistered reports, exposes the rest
 * under their interfaces and records each activated instance under "Service Clients".
 */
namespace BrariVan.Toolbar.DataAccess.Wcf
{
    using Autofac;
    using Foundation;

    public class DataAccessWcfAutofacModule : ToolbarAutofacModule
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<WebSSOSamlFactory>().As<IWebSSOSamlFactory>();
            builder.RegisterType<WebSsoSamlService>().As<Http.WebSSOService.IWebSsoSamlService>();

            // Register all service client interfaces
            builder.RegisterTypes(OwnTypes(GetType().Assembly, builder))
                .Where(t => t.Name.EndsWith("ServiceClient"))
                .Where(t => !IsManuallyRegistered(t))
                .AsImplementedInterfaces()
                .OnActivated(a => a.Context.Resolve<Foundation.Instrumentation.IObjectRegistrations>().Register(a.Instance, "Service Clients"));

            base.Load(builder);
        }
    }
}
