/*
 * Width and height serialized as Width then Height child elements; views use it for their size,
 * minimum size and maximum size.
 */
using System;
using System.Xml.Serialization;

namespace GarlaTro.Metadata.Extract.Tool.Contracts
{
	/// <summary>
	/// The size of an element.
	/// </summary>
	[Serializable]
	public sealed class ElementSize
	{
		[XmlElement(ElementName = "Width", Order = 0)]
		public int Width
		{
			get;
			set;
		}

		[XmlElement(ElementName = "Height", Order = 1)]
		public int Height
		{
			get;
			set;
		}
	}
}
