/*
 * Serializable feedback dialog action with its text, a hidden flag and a type.
 */
using System.Runtime.Serialization;
using System.Windows.Input;

namespace BrariVan.Magneto.Automation.Contracts.Models
{
	[DataContract]
	public class FeedbackDialogActionDto
	{
		[DataMember]
		public string Text { get; set; }

		[DataMember]
		public bool IsHidden { get; set; }

		[DataMember]
		public FeedbackDialogActionType Type { get; set; }

		/// <summary>
		/// This property has no DataMember attribute, so the data contract serializer skips it and
		/// it is left unset after deserialization.
		/// </summary>
		public ICommand Command { get; set; }
	}
}
