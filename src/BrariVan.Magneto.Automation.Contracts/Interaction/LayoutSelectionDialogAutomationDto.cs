/*
 * Serializable snapshot of a layout selection dialog: its title and text, whether a close action
 * is offered, and the layout names it lists.
 */
using System.Runtime.Serialization;

namespace BrariVan.Magneto.Automation.Contracts.Interaction
{
	[DataContract]
	public class LayoutSelectionDialogAutomationDto
	{
		[DataMember]
		public string DialogTitle { get; set; }

		[DataMember]
		public string DialogText { get; set; }

		[DataMember]
		public bool IsCloseActionAvailable { get; set; }

		[DataMember]
		public string[] LayoutNames { get; set; }
	}
}
