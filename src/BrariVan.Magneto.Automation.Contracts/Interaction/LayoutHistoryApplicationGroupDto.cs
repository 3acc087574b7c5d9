/*
 * Serializable named group of layout history applications, with a flag for single-application
 * groups; version records hold arrays of these groups.
 */
using System.Runtime.Serialization;

namespace BrariVan.Magneto.Automation.Contracts.Interaction
{
	[DataContract]
	public class LayoutHistoryApplicationGroupDto
	{
		[DataMember]
		public string GroupName { get; set; }

		[DataMember]
		public bool IsSingleApplicationGroup { get; set; }

		[DataMember]
		public LayoutHistoryApplicationDto[] Applications { get; set; }
	}
}
