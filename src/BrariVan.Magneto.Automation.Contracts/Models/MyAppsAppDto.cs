/*
 * Serializable app entry with a key, a name, and flags for favorite and shortcut status.
 */
using System.Runtime.Serialization;

namespace BrariVan.Magneto.Automation.Contracts.Models
{
	[DataContract]
	public class MyAppsAppDto
	{
		[DataMember]
		public string AppKey { get; set; }

		[DataMember]
		public string Name { get; set; }

		[DataMember]
		public bool IsFavorite { get; set; }

		[DataMember]
		public bool IsShortcut { get; set; }
	}
}
