using System;

namespace BrariVan.Toolbar.Applications.Contracts
{
    public class AppPluginMetadata
    {
        public AppPluginMetadata(string id, string type, string data)
        {
            this.Id = id;
            this.Type = type;
            this.Data = data;
        }

        public string Id { get; }

        /// <summary>
        /// Plugin type e.g. Magneto.InSessionAppCloser
        /// </summary>
        public string Type { get; }

        /// <summary>
        /// Optional configuration data.
        /// </summary>
        public string Data { get; }
    }
}
