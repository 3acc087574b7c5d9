/*
 * Serializable apps view with a search term plus separate MyApps and AllApps sequences of the same
 * entry type.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BrariVan.Magneto.Automation.Contracts.Models
{
	[DataContract]
	public class MyAppsDto
	{
		[DataMember]
		public string SearchTerm { get; set; }

		[DataMember]
		public IEnumerable<MyAppsAppDto> MyApps { get; set; }

		[DataMember]
		public IEnumerable<MyAppsAppDto> AllApps { get; set; }
	}
}
