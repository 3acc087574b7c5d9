/*
 * Data contract fault payload that carries only a message for an unsupported custom location.
 */
using System.Runtime.Serialization;

namespace BrariVan.Magneto.Automation.Contracts.Faults
{
	[DataContract]
	public class CustomLocationIsNotSupportedError
	{
		[DataMember]
		public string Message { get; set; }
	}
}
