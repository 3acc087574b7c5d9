/*
 * Extends the base location data contract with one serialized editable flag.
 */
using System.Runtime.Serialization;

namespace BrariVan.Magneto.Automation.Contracts.Interaction
{
	[DataContract]
	public class AppLocationDto : BaseAppLocationDto
	{
		[DataMember]
		public bool IsEditable { get; set; }
	}
}
