using System.Collections.Generic;
using System.Runtime.Serialization;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.UI.Contracts.Layout;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    // key: area Id of a specific window, value: app type
    //
    // This dictionary holds AppType and AppInfo objects associated with the corresp areas
    [DataContract]
    public class AreaAppDetails
    {
        /// <summary>
        /// Both dictionaries start empty only for locally built instances. The data contract
        /// serializer skips constructors, so a received instance can hold null dictionaries if the
        /// sender sent null.
        /// </summary>
        public AreaAppDetails()
        {
            AreaIdToAppTypes = new Dictionary<UiKey, string>();
            AppTypesDictionary = new Dictionary<string, AppInfo>();
        }

        [DataMember]
        public Dictionary<UiKey, string> AreaIdToAppTypes { get; set; }

        [DataMember]
        public Dictionary<string, AppInfo> AppTypesDictionary { get; set; }
    }
}
