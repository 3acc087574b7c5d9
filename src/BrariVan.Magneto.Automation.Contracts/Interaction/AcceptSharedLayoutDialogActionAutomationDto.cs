/*
 * Wraps a single shared-layout dialog action in a data contract so that automation calls can
 * serialize it.
 */
using System.Runtime.Serialization;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;

namespace BrariVan.Magneto.Automation.Contracts.Interaction
{
	[DataContract]
	public class AcceptSharedLayoutDialogActionAutomationDto
	{
		[DataMember]
		public AcceptSharedLayoutDialogAction Action { get; set; }
	}
}
