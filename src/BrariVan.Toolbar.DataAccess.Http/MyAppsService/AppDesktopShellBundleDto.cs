/*
 * Describes a desktop shell bundle read from JSON: whether it supports workspaces and which
 * application keys its entry points name.
 */
using System.Collections.Generic;
using System.Linq;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.DataAccess.Http.MyAppsService
{
    internal sealed class AppDesktopShellBundleDto : IAppDesktopShellBundleDto
    {
        #region Public Properties

        public IAppDesktopShellBundleEntryPointDto[] EntryPoints
        {
            get
            {
                // Falls back to an empty array when entryPoints is absent, and copies into a new
                // interface-typed array on every read.
                return (EntryPointsImpl ?? new EntryPointDto[0]).Cast<IAppDesktopShellBundleEntryPointDto>().ToArray();
            }
        }

        [JsonProperty("supportsWorkspaces")]
        public bool SupportsWorkspaces { get; set; }

        #endregion

        #region Properties

        [JsonProperty("entryPoints")]
        internal IList<EntryPointDto> EntryPointsImpl { get; set; }

        #endregion

        /// <summary>
        /// Each entry point carries just an application key.
        /// </summary>
        internal sealed class EntryPointDto : IAppDesktopShellBundleEntryPointDto
        {
            #region Public Properties

            [JsonProperty("applicationKey")]
            public string ApplicationKey { get; set; }

            #endregion
        }
    }
}
