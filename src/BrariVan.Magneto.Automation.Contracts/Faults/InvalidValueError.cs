/*
 * Serializable fault payload that names the offending field and carries a text message.
 */
using System.Runtime.Serialization;

namespace BrariVan.Magneto.Automation.Contracts.Faults
{
	[DataContract]
	public class InvalidValueError
	{
		[DataMember]
		public string FieldName { get; set; }

		[DataMember]
		public string Message { get; set; }
	}
}
