using System;
using System.Xml.Serialization;

namespace GarlaTro.Metadata.Extract.Tool.Contracts
{
	/// <summary>
	/// Metadata for an entry point.
	/// </summary>
	[Serializable]
	public sealed class EntryPointElement : BaseElement
	{
		/// <summary>
		/// Order restarts at 0 in a derived class; XmlSerializer orders per declaring type, so base
		/// fields come first.
		/// </summary>
		[XmlElement(ElementName = "ViewFactoryKey", Order = 0)]
		public string ViewFactoryKey
		{
			get;
			set;
		}
	}
}
