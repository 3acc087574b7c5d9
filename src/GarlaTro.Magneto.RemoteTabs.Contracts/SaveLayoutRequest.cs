/*
 * Data contract carrying the window layouts to save, whether to discard the running layout, a new
 * layout name and an exit choice.
 */
using System.Runtime.Serialization;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
	[DataContract]
	public class SaveLayoutRequest
	{
		[DataMember]
		public WindowLayoutData[] WindowLayouts { get; set; }
		[DataMember]
		public bool DiscardRunningLayout { get; set; }
		[DataMember]
		public string NewLayoutName { get; set; }

		[DataMember]
		public DontAskExitChoice DontAskExitChoice { get; set; }
	}
}
