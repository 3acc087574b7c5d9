/*
 * Registers OutProcServiceHostFactory as the IOutProcServiceHostFactory with SingleInstance, so
 * the whole container shares one factory.
 */
using Autofac;

namespace BrariVan.Toolbar.Foundation.OutProc
{
    /// <summary>
    /// Registers the out-of-process service hosting.
    /// </summary>
    public class OutProcServicesAutofacModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<OutProcServiceHostFactory>().As<IOutProcServiceHostFactory>().SingleInstance();
        }
    }
}
