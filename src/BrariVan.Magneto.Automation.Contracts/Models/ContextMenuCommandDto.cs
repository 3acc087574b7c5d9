/*
 * Serializable context menu command with an id, a title, an optional three-state checked value and
 * an array of additional action strings.
 */
using System.Runtime.Serialization;

namespace BrariVan.Magneto.Automation.Contracts.Models
{
	[DataContract]
	public class ContextMenuCommandDto
	{
		[DataMember]
		public string Id { get; set; }

		[DataMember]
		public string Title { get; set; }

		[DataMember]
		public bool? Checked { get; set; }

		[DataMember]
		public string [] AdditionalActions { get; set; }
	}
}
