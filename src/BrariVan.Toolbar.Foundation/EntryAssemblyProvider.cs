/*
 * Holds the assembly passed at construction and returns it unchanged. The Autofac module registers
 * it manually as an instance.
 */
using System.Reflection;

namespace BrariVan.Toolbar.Foundation
{
    [ManualRegistration]
    public class EntryAssemblyProvider : IEntryAssemblyProvider
    {
        private readonly Assembly _entryAssembly;
        
        public EntryAssemblyProvider(Assembly entryAssembly)
        {
            _entryAssembly = entryAssembly;
        }

        public Assembly GetEntryAssembly()
        {
            return _entryAssembly;
        }
    }
}
