using System;
using System.Xml.Serialization;

namespace GarlaTro.Metadata.Extract.Tool.Contracts
{
	/// <summary>
	/// An icon for a base element.
	/// </summary>
	[Serializable]
	public sealed class ElementIcon
	{
		[XmlElement(ElementName = "Theme", Order = 0)]
		public string Theme
		{
			get;
			set;
		}

		/// <summary>
		/// XmlSerializer writes a byte array as base64 text inside the Data element.
		/// </summary>
		[XmlElement(ElementName = "Data", Order = 1)]
		public byte[] PngData
		{
			get;
			set;
		}
	}
}
