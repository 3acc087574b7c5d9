/*
 * Serializable window entry identified by a Guid, with a name, a pinned flag and a sequence of
 * context menu commands.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BrariVan.Magneto.Automation.Contracts.Models
{
	[DataContract]
	public class MyWindowsWindowDto
	{
		[DataMember]
		public Guid Id { get; set; }

		[DataMember]
		public string Name { get; set; }

		[DataMember]
		public bool IsPinned { get; set; }

		[DataMember]
		public IEnumerable<ContextMenuCommandDto> ContextMenuCommands { get; set; }
	}
}
