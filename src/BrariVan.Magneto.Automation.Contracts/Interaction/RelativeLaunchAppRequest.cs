/*
 * Serializable request to launch an app relative to another, with a target, a host-size flag and
 * an integer percentage; ToString lists all five fields in one bracketed line.
 */
using System.Runtime.Serialization;

namespace BrariVan.Magneto.Automation.Contracts.Interaction
{
	[DataContract]
	public class RelativeLaunchAppRequest
	{
		[DataMember]
		public string AppKey { get; set; }

		[DataMember]
		public string RelativeTo { get; set; }

		[DataMember]
		public RelativeLaunchTarget Target { get; set; }

		[DataMember]
		public bool KeepHostSize { get; set; }

		[DataMember]
		public int RelativePercentage { get; set; }

		public override string ToString()
		{
			return $"[appKey: { AppKey }, relativeTo: { RelativeTo }, target: { Target }, keepHostSize: { KeepHostSize }, relativePercentage: { RelativePercentage }]";
		}
	}
}
