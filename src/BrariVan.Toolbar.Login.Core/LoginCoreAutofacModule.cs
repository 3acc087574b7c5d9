/*
 * Registers the login backend, the step factory and the state machine with Autofac as single
 * instances, so every consumer shares one state machine and its one-login-at-a-time guard.
 */
using Autofac;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Login.Core.Backend;
using BrariVan.Toolbar.Login.Core.Steps;

namespace BrariVan.Toolbar.Login.Core
{
    public class LoginCoreAutofacModule : ToolbarAutofacModule
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<LoginBackend>().As<ILoginBackend>().SingleInstance();
            builder.RegisterType<StepFactory>().As<IStepFactory>().SingleInstance();
            builder.RegisterType<AuthenticationStateMachine>().As<IAuthenticationStateMachine>().SingleInstance();
        }
    }
}
