/*
 * Serializable windows view with a search term plus separate Active and Saved sequences of window
 * entries.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BrariVan.Magneto.Automation.Contracts.Models
{
	[DataContract]
	public class MyWindowsDto
	{
		[DataMember]
		public string SearchTerm { get; set; }

		[DataMember]
		public IEnumerable<MyWindowsWindowDto> Active { get; set; }

		[DataMember]
		public IEnumerable<MyWindowsWindowDto> Saved { get; set; }
	}
}
