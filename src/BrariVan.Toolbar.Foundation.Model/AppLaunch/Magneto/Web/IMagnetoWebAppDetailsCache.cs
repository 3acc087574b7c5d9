/*
 * Cache of browser app descriptors keyed by entry point instance id. Set stores a descriptor,
 * SetFailed records an exception for the id, and Get returns the result asynchronously.
 */
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Web
{
    public interface IMagnetoWebAppDetailsCache
    {
        void Set(string entryPointInstanceId, BrowserAppDescriptorDto browserAppDetailsDto);

        void SetFailed(string entryPointInstanceId, Exception exception);

        Task<BrowserAppDescriptorDto> Get(string entryPointInstanceId);

        void Remove(string entryPointInstanceId);
    }
}
