using System.Collections.Generic;
using System.Runtime.Serialization;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.Ambassador.Contracts.Wcf
{
	/// <summary>
	/// 	Wcf friendly <see cref="ApplicationEntryPointDescriptor"/> See:
	/// 	<see cref="IMagnetoAmbassadorService.BeginLaunchEntryPointAsync"/>
	/// </summary>
	[DataContract]
	public class LaunchEntryPointDto
	{
		/// <summary>
		///		See: <seealso cref="ApplicationEntryPointDescriptor.EntryPointKey"/>
		/// </summary>
		[DataMember]
		public UiKey EntryPointKey { get; set; }

		/// <summary>
		///		See: <seealso cref="ApplicationEntryPointDescriptor.EntryPointInstanceId"/>
		/// </summary>
		[DataMember]
		public UiKey EntryPointInstanceId { get; set; }

		/// <summary>
		///		See: <seealso cref="ApplicationEntryPointDescriptor.SerializedInnerState"/>
		/// </summary>
		[DataMember]
		public string SerializedInnerState { get; set; }

		/// <summary>
		///		See: <seealso cref="ApplicationEntryPointDescriptor.LaunchArguments"/>
		/// </summary>
		[DataMember]
		public Dictionary<string, string> LaunchArguments { get; set; }
	}
}
