/*
 * Autofac module that registers the data-access services, each as a single shared instance for the
 * container's lifetime.
 */
using Autofac;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Authentication;

namespace BrariVan.Toolbar.DataAccess
{
    public class DataAccessAutofacModule : ToolbarAutofacModule
    {
        public DataAccessAutofacModule() : base()
        {     
        }

        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<RequiredAuthenticationProvider>()
                .As<IRequiredAuthenticationProvider>()
                .SingleInstance();

            // One registration with two interfaces, so IFeatureFlagManager and
            // IPersonalFeatureFlagManager both resolve to the same singleton object.
            builder.RegisterType<PersonalFeatureFlagManager>()
                .As<IFeatureFlagManager>()
                .As<IPersonalFeatureFlagManager>()
                .SingleInstance();

            builder.RegisterType<PublicFeatureFlagManager>()
                .As<IPublicFeatureFlagManager>()
                .SingleInstance();

            builder.RegisterType<IdentityProviderSelector>()
                .As<IIdentityProviderSelector>()
                .SingleInstance();

            base.Load(builder);
        }
    }
}
