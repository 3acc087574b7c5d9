/*
 * Serializable location record with a name, a default flag and a URL.
 */
using System.Runtime.Serialization;

namespace BrariVan.Magneto.Automation.Contracts.Interaction
{
	[DataContract]
	[KnownType(typeof(AppLocationDto))]
	public class BaseAppLocationDto
	{
		[DataMember]
		public string Name { get; set; }

		[DataMember]
		public bool IsDefault { get; set; }

		[DataMember]
		public string Url { get; set; }
	}
}
