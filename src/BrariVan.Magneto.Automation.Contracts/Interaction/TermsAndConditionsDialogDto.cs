/*
 * Serializable snapshot of a terms-and-conditions dialog: view model id, document path, term
 * version id, application name and app instance id.
 */
using System.Runtime.Serialization;

namespace BrariVan.Magneto.Automation.Contracts.Interaction
{
	[DataContract]
	public class TermsAndConditionsDialogDto
	{
		[DataMember]
		public string ViewModelId { get; set; }
		[DataMember]
		public string DocumentPath { get; set; }
		[DataMember]
		public int TermVersionId { get; set; }
		[DataMember]
		public string ApplicationName { get; set; }
		[DataMember]
		public string AppInstanceId { get; set; }
	}
}
