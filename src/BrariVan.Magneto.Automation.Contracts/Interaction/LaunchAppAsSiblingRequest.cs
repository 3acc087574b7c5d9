/*
 * Serializable request that pairs an app key with a SiblingOf value; ToString renders both in one
 * bracketed line.
 */
using System.Runtime.Serialization;

namespace BrariVan.Magneto.Automation.Contracts.Interaction
{
	[DataContract]
	public class LaunchAppAsSiblingRequest
	{
		[DataMember]
		public string AppKey { get; set; }

		[DataMember]
		public string SiblingOf { get; set; }

		public override string ToString()
		{
			return $"[appKey: { AppKey }, siblingOf: { SiblingOf }]";
		}
	}
}
