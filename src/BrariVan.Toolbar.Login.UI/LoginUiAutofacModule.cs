/*
 * Registers the login UI types with Autofac. The login service, step view-model factory and
 * security-device view model are single shared instances, while MainViewModel uses the default
 * lifetime, so each resolve builds a new one.
 */
using Autofac;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Login.Core;
using BrariVan.Toolbar.Login.UI.ViewModels;
using BrariVan.Toolbar.Login.UI.ViewModels.Common;

namespace BrariVan.Toolbar.Login.UI
{

    public class LoginUiAutofacModule : ToolbarAutofacModule
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<MainViewModel>();
            builder.RegisterType<LoginService>().As<ILoginService>().SingleInstance();
            builder.RegisterType<StepViewModelFactory>().As<IStepViewModelFactory>().SingleInstance();
            builder.RegisterType<ManageSecurityDeviceViewModel>().As<IManageSecurityDeviceViewModel>().SingleInstance();
        }
    }
}
