/*
 * Serializable entry of a layout history group, holding an app key and an application name.
 */
using System.Runtime.Serialization;

namespace BrariVan.Magneto.Automation.Contracts.Interaction
{
	[DataContract]
	public class LayoutHistoryApplicationDto
	{
		[DataMember]
		public string AppKey { get; set; }

		[DataMember]
		public string ApplicationName { get; set; }
	}
}
