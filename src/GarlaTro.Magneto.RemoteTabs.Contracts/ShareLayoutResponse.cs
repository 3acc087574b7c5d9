/*
 * Data contract holding a Url string and a map from area key to icon bytes.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
	[DataContract]
	public class ShareLayoutResponse
	{
		[DataMember]
		public string Url { get; set; }

	    [DataMember] 
        public Dictionary<UiKey, byte[]> AreaIcons { get; set; }
    }
}
