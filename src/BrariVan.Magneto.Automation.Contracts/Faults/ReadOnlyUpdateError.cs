/*
 * Serializable fault payload that names the read-only object and carries a text message.
 */
using System.Runtime.Serialization;

namespace BrariVan.Magneto.Automation.Contracts.Faults
{
	[DataContract]
	public class ReadOnlyUpdateError
	{
		[DataMember]
		public string ObjectName { get; set; }

		[DataMember]
		public string Message { get; set; }
	}
}
