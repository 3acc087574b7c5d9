/*
 * Serializable wrapper that carries one LayoutSelectionDialogResult value as its Action.
 */
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using System.Runtime.Serialization;

namespace BrariVan.Magneto.Automation.Contracts.Interaction
{
	[DataContract]
	public class LayoutSelectionDialogActionAutomationDto
	{
		[DataMember]
		public LayoutSelectionDialogResult Action { get; set; }
	}
}
