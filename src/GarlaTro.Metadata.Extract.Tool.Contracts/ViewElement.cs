/*
 * Adds view layout settings to the shared element fields: style, placement and owner options kept
 * as plain strings, and a size with minimum and maximum bounds.
 */
using System;
using System.Xml.Serialization;

namespace GarlaTro.Metadata.Extract.Tool.Contracts
{
	/// <summary>
	/// Metadata for a view.
	/// </summary>
	[Serializable]
	public sealed class ViewElement : BaseElement
	{
		[XmlElement(ElementName = "Style", Order = 0)]
		public string Style
		{
			get;
			set;
		}

		[XmlElement(ElementName = "PlacementOption", Order = 1)]
		public string PlacementOption
		{
			get;
			set;
		}

		[XmlElement(ElementName = "OwnerOption", Order = 2)]
		public string OwnerOption
		{
			get;
			set;
		}

		/// <summary>
		/// Left out of the XML when null; otherwise written with nested Width and Height elements.
		/// </summary>
		[XmlElement(ElementName = "Size", Order = 3)]
		public ElementSize Size
		{
			get;
			set;
		}

		[XmlElement(ElementName = "MinSize", Order = 4)]
		public ElementSize MinSize
		{
			get;
			set;
		}

		[XmlElement(ElementName = "MaxSize", Order = 5)]
		public ElementSize MaxSize
		{
			get;
			set;
		}
	}
}
