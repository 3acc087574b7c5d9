/*
 * Carries the full set of workspaces, the area-to-app-key and area-to-inner-layout maps and an
 * optional creation time, all fixed when the object is constructed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using BrariVan.Shell.Contracts.Modularity;
using Newtonsoft.Json;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces
{
	[DataContract]
	public sealed class WorkspacesFullLayoutDto
	{
		/// <summary>
		/// Gives a layout with no workspaces, two empty maps and a null CreatedDateTime, so callers
		/// get non-null collections.
		/// </summary>
		public static WorkspacesFullLayoutDto CreateEmpty()
		{
			return new WorkspacesFullLayoutDto (new WorkspaceDto[0], new Dictionary<string, string> (), new Dictionary<string, string> (), default(DateTime?));
		}

		public WorkspacesFullLayoutDto(WorkspaceDto[] workspaceDtos,
									   Dictionary<string, string> areaToAppKeys,
									   Dictionary<string, string> areaToInnerLayouts,
									   DateTime? createdDateTime) : base()
		{
			this.WorkspaceDtos = workspaceDtos;
			this.AreaToAppKeys = areaToAppKeys;
			this.AreaToInnerLayouts = areaToInnerLayouts;
			this.CreatedDateTime = createdDateTime;
		}

		/// <summary>
		/// JsonProperty sets the camel-case JSON names and lets Newtonsoft use these private
		/// setters when it reads an object.
		/// </summary>
		[DataMember]
		[JsonProperty(PropertyName = "workspaceDtos")]
		public WorkspaceDto[] WorkspaceDtos { get; private set; }

		[DataMember]
		[JsonProperty(PropertyName = "areaToAppKeys")]
		public Dictionary<string, string> AreaToAppKeys { get; private set; }

		[DataMember]
		[JsonProperty(PropertyName = "areaToInnerLayouts")]
		public Dictionary<string, string> AreaToInnerLayouts { get; private set; }

		[DataMember]
		[JsonProperty(PropertyName = "createdDateTime")]
		public DateTime? CreatedDateTime { get; private set; }
	}
}
