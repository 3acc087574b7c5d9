/*
 * Serializable description of one layout history version: its suffix, label, save and validity
 * flags, error text, selection and expansion state, and the application groups it contains.
 */
using System;
using System.Runtime.Serialization;

namespace BrariVan.Magneto.Automation.Contracts.Interaction
{
	[DataContract]
	public class LayoutHistoryVersionDto
	{
		[DataMember]
		public string Suffix { get; set; }

		/// <summary>
		/// Nullable, so a version can be sent without any timestamp.
		/// </summary>
		[DataMember]
		public DateTimeOffset? Timestamp { get; set; }

		[DataMember]
		public string Label { get; set; }

		[DataMember]
		public bool IsManualSave { get; set; }

		[DataMember]
		public bool IsBeforeRestore { get; set; }

		[DataMember]
		public bool IsValid { get; set; }

		[DataMember]
		public string ErrorText { get; set; }

		[DataMember]
		public bool IsSelected { get; set; }

		[DataMember]
		public bool IsExpanded { get; set; }

		[DataMember]
		public LayoutHistoryApplicationGroupDto[] ApplicationGroups { get; set; }
	}
}
