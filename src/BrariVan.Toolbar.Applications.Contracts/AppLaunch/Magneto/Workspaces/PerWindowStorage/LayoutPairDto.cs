/*
 * Holds a window's saved and running layout lists, each with an optional update time.
 */
using System;
using System.Runtime.Serialization;

namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage
{
	[DataContract]
	public sealed class LayoutPairDto
	{
		/// <summary>
		/// Both arrays start empty, so they are non-null unless a caller or deserializer assigns
		/// null.
		/// </summary>
		public LayoutPairDto()
		{
			Saved = new WindowLayoutItem[0];
			Running = new WindowLayoutItem[0];
		}

		[DataMember]
		public WindowLayoutItem[] Saved { get; set; }

		/// <summary>
		/// Without DataMember, the time stamps are left out of DataContract serialization.
		/// </summary>
		public DateTime? SavedUpdatedOn { get; set; }

		[DataMember]
		public WindowLayoutItem[] Running { get; set; }

		public DateTime? RunningUpdatedOn { get; set; }
	}
}
