/*
 * Serializable layout entry with an id, a title, a current flag, running and total view counts
 * held as strings, and its context menu commands.
 */
using System.Runtime.Serialization;

namespace BrariVan.Magneto.Automation.Contracts.Models
{
	[DataContract]
	public class LayoutItemDto
	{
		[DataMember]
		public string Id { get; set; }

		[DataMember]
		public string Title { get; set; }

		[DataMember]
		public bool IsCurrent { get; set; }
		
		[DataMember]
		public string ViewsCountRunning { get; set; }

		[DataMember]
		public string ViewsCountTotal { get; set; }

		[DataMember]
		public ContextMenuCommandDto[] ContextMenuCommands { get; set; }
	}
}
