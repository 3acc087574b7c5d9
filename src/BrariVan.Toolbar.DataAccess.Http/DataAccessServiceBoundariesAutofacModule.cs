/*
 * Registers the HTTP client factory and the cookie cache as single instances under every interface
 * each one implements. Every consumer that resolves them shares one factory and one cache.
 */
using Autofac;
using System.Collections.Concurrent;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;

namespace BrariVan.Toolbar.DataAccess.Http
{
    public class DataAccessServiceBoundariesAutofacModule : Autofac.Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);

            builder.RegisterType<HttpClientFactory>()
                 .AsImplementedInterfaces()
                 .SingleInstance();

            builder.RegisterType<CookieCache>()
                 .AsImplementedInterfaces()
                 .SingleInstance();
        }
    }
}
