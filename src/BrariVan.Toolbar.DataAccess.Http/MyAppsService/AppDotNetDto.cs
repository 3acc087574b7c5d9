/*
 * Exposes the plugin list of a .NET app read from JSON through the IPluginDto interface.
 */
using System.Collections.Generic;
using System.Linq;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.DataAccess.Http.MyAppsService
{
    internal class AppDotNetDto : IAppDotNetDto
    {
        #region Public Properties

        public IPluginDto[] Plugins
        {
            get
            {
                // An absent plugins key yields an empty array; each read builds a new array.
                return (this.PluginsImpl ?? new PluginDto[0]).Cast<IPluginDto>().ToArray();
            }
        }

        #endregion

        #region Properties


        [JsonProperty(PropertyName = "plugins")]
        internal IList<PluginDto> PluginsImpl { get; set; }

        #endregion
    }
}
