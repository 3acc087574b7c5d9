/*
 * Serializable fault payload with a document path, term version, app instance id and view model
 * id, and no message field.
 */
using System.Runtime.Serialization;

namespace BrariVan.Magneto.Automation.Contracts.Faults
{
	[DataContract]
	public class TermsAndConditionsAcceptanceRequiredError
	{
		[DataMember]
		public string DocumentPath { get; set; }
		[DataMember]
		public int TermVersion { get; set; }
		[DataMember]
		public string AppInstanceId { get; set; }
		[DataMember]
		public string ViewModelId { get; set; }
    }
}
