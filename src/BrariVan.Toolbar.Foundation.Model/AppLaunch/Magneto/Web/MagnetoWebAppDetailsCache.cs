/*
 * Caches browser app descriptors keyed by entry-point instance id in an AwaitableDictionary. Set
 * stores a descriptor and SetFailed stores an exception for the key. Get hands back the
 * dictionary's Task for the key instead of a plain value, and Remove drops the entry. Each method
 * passes straight through to the dictionary with no logic of its own.
 */
using BrariVan.Toolbar.Foundation.Collections;
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Web
{
    internal sealed class MagnetoWebAppDetailsCache : IMagnetoWebAppDetailsCache
    {
        private readonly AwaitableDictionary<string, BrowserAppDescriptorDto> _browserAppDetailsDictionary
               = new AwaitableDictionary<string, BrowserAppDescriptorDto>();

        public void Set(string entryPointInstanceId, BrowserAppDescriptorDto browserAppDetailsDto)
        {
            _browserAppDetailsDictionary.SetValue(entryPointInstanceId, browserAppDetailsDto);
        }

        public void SetFailed(string entryPointInstanceId, Exception exception)
        {
            _browserAppDetailsDictionary.SetFailed(entryPointInstanceId, exception);
        }

        /// <summary>
        /// Callers must await the returned task to get the descriptor.
        /// </summary>
        public Task<BrowserAppDescriptorDto> Get(string entryPointInstanceId)
        {
            return _browserAppDetailsDictionary.GetValue(entryPointInstanceId);
        }

        public void Remove(string entryPointInstanceId)
        {
            _browserAppDetailsDictionary.RemoveValue(entryPointInstanceId);
        }
    }
}
