/*
 * Serializable menu entry with its text, whether it can be checked, and its current check state.
 */
using System.Runtime.Serialization;

namespace BrariVan.Magneto.Automation.Contracts.Interaction
{
	[DataContract]
	public class CogMenuItemDto
	{
		[DataMember]
		public string Text { get; set; }

		[DataMember]
		public bool IsCheckable { get; set; }

		[DataMember]
		public bool IsChecked { get; set; }
	}
}
