/*
 * Base for named, versioned references whose JSON holds only the name and version; the namespace
 * and short name are derived from the name.
 */
using Newtonsoft.Json;

namespace BrariVan.Synapse.WebBrowser.Internal.JsonSerialization
{
    internal abstract class StrongReferenceDto
    {
        private string _fullName;

        [JsonProperty("name")]
        public string FullName
        {
            get { return _fullName; }
            // Splits at the last dot: "a.b.Orders" gives Namespace "a.b" and Name "Orders". A
            // value with no dot makes Substring throw ArgumentOutOfRangeException.
            set
            {
                _fullName = value;

                int lastDot = value.LastIndexOf('.');
                Namespace = value.Substring(0, lastDot);
                Name = value.Substring(lastDot + 1);
            }
        }

        [JsonProperty("version")]
        public int Version { get; set; }

        [JsonIgnore]
        public string Namespace { get; private set; }

        [JsonIgnore]
        public string Name { get; private set; }

        [JsonIgnore]
        public string FullyQualifiedName
        {
            get { return FullName + "." + Version; }

            // Takes the text after the last dot as the version, so "a.b.Orders.3" sets Version 3
            // and FullName "a.b.Orders"; non-numeric text makes int.Parse throw.
            set
            {
                int lastDot = value.LastIndexOf('.');
                Version = int.Parse(value.Substring(lastDot + 1));
                FullName = value.Substring(0, lastDot);
            }
        }

        public override string ToString()
        {
            return $"{{T: {GetType().Name}, Name: {FullyQualifiedName}}}";
        }
    }
}
