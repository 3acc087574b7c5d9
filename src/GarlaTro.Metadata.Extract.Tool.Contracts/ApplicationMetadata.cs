using System;
using System.Xml.Serialization;

namespace GarlaTro.Metadata.Extract.Tool.Contracts
{
	/// <summary>
	/// Metadata related to a Magnify application.
	/// </summary>
	[Serializable]
	[XmlRoot("Application")]
	public sealed class ApplicationMetadata
	{
		/// <summary>
		/// Each item is written as an EntryPoint or View element by runtime type; adding a
		/// BaseElement subclass needs another XmlElement here.
		/// </summary>
		[XmlElement("EntryPoint", typeof(EntryPointElement))]
		[XmlElement("View", typeof(ViewElement))]
		public BaseElement[] Elements
		{
			get;
			set;
		}
	}
}
