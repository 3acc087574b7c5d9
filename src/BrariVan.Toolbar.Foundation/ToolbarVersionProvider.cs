/*
 * Reports the entry assembly's version, read again on each access, as a Version, as text and as a
 * dev flag.
 */
using System;

namespace BrariVan.Toolbar.Foundation
{
    [ManualRegistration]
    public class ToolbarVersionProvider : IToolbarVersionProvider
    {
        private readonly IEntryAssemblyProvider _entryAssemblyProvider;

        public ToolbarVersionProvider(IEntryAssemblyProvider entryAssemblyProvider)
        {
            _entryAssemblyProvider = entryAssemblyProvider;
        }

        public Version AssemblyVersion => _entryAssemblyProvider.GetEntryAssembly().GetName().Version;

        public string Version => AssemblyVersion.ToString();

        public bool IsDevVersion => AssemblyVersion.Revision == 0;
    }
}
