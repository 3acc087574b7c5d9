/*
 * Data contract fault payload that carries only a text message.
 */
using System.Runtime.Serialization;

namespace BrariVan.Magneto.Automation.Contracts.Faults
{
	[DataContract]
	public class NonMulticonfigAppError
	{
		[DataMember]
		public string Message { get; set; }
	}
}
