/*
 * Serializable feedback dialog snapshot with a view model id, window and message titles, the
 * message text and its actions; the actions' commands are not serialized.
 */
using System.Runtime.Serialization;

namespace BrariVan.Magneto.Automation.Contracts.Models
{
	[DataContract]
	public class FeedbackDialogDto
	{
		[DataMember]
		public string ViewModelId { get; set; }

		[DataMember]
		public string WindowTitle { get; set; }

		[DataMember]
		public string MessageTitle { get; set; }

		[DataMember]
		public string Message { get; set; }

		[DataMember]
		public FeedbackDialogActionDto[] Actions { get; set; }
	}
}
