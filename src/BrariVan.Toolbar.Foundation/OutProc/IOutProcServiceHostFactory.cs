/*
 * Declares a factory that opens a host for a class-typed service instance using a given
 * configuration.
 */
namespace BrariVan.Toolbar.Foundation.OutProc
{
    public interface IOutProcServiceHostFactory
    {
        IOutProcServiceHost Open<T>(IOutProcServiceHostConfig config, T serviceInstance)
            where T : class;
    }
}
