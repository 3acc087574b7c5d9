/*
 * Reports a workspace's status together with one description per window, giving the window's id,
 * title, state and an optional unloaded-on value.
 */
using System;
using System.Runtime.Serialization;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.UI.Contracts.Layout;


namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces
{
	[DataContract]
	public class WorkspaceStatusResult
	{
		[DataMember]
		public UiKey WorkspaceId { get; set; }

		[DataMember]
		public WorkspaceStatus Status { get; set; }

		[DataMember]
		public WorkspaceWindowDescriptionDto[] WorkspaceWindowStates { get; set; }
	}

	/// <summary>
	/// One entry per window in WorkspaceStatusResult.WorkspaceWindowStates.
	/// </summary>
	[DataContract]
	public class WorkspaceWindowDescriptionDto
	{
		[DataMember]
		public UiKey WindowId { get; set; }

		[DataMember]
		public string Title { get; set; }

		[DataMember]
		public MagnetoWindowState State { get; set; }

		[DataMember]
		public Int64? UnloadedOn { get; set; }
	}
}
