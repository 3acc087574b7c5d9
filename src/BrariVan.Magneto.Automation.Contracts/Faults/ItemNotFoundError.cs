/*
 * Serializable fault payload that names the type of item not found and carries a message.
 */
using System.Runtime.Serialization;

namespace BrariVan.Magneto.Automation.Contracts.Faults
{
	[DataContract]
	public class ItemNotFoundError
	{
		[DataMember]
		public string ItemType { get; set; }

		[DataMember]
		public string Message { get; set; }
	}
}
