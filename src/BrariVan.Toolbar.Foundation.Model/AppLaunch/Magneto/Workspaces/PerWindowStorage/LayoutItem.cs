/*
 * A persisted named layout that stores window ids as strings plus an update time, with a lazily
 * parsed key view.
 */
using System;
using System.Linq;
using BrariVan.Shell.Contracts.Modularity;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage
{
    public class LayoutItem
    {
        [JsonIgnore]
        private UiKey[] _ids;
        public LayoutItem()
        {
            WindowIds = new string[0];
        }

        public string[] WindowIds { get; set; }
        public DateTime? UpdatedOn { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// The keys are parsed on first read and cached, so later changes to WindowIds are not
        /// reflected, and a null array yields an empty result.
        /// </summary>
        [JsonIgnore]
        public UiKey[] WindowKeys =>
            _ids ?? (_ids = WindowIds?.Select(UiKey.Create).ToArray() ?? new UiKey[0]);
    }
}
