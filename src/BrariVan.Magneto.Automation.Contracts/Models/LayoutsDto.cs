/*
 * Serializable list of layout items paired with a search term.
 */
using System.Runtime.Serialization;

namespace BrariVan.Magneto.Automation.Contracts.Models
{
	[DataContract]
	public class LayoutsDto
	{
		[DataMember]
		public string SearchTerm { get; set; }

		[DataMember]
		public LayoutItemDto[] Layouts { get; set; }
	}
}
